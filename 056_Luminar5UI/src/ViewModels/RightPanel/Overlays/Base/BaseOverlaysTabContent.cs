/*
 * Tab content whose title and type name both come from the description of
 * OverlayButtonType.Overlays. Its Dispose does nothing here and can be overridden.
 */
using Common.Infrastructure.Common.Extensions;
using Luminar.Filters.Tabs.Base;
using Luminar.Filters.Tabs.Content.Interfaces;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Button;

namespace Luminar5.UI.ViewModels.RightPanel.Overlays.Base
{
    public class BaseOverlaysTabContent : BaseTabContent, ITabContent<OverlayButtonType>
    {
        /// <summary>
        /// Both static fields hold the same description and are ready before any constructor passes
        /// them to the base.
        /// </summary>
        private static readonly string _title = OverlayButtonType.Overlays.GetDescription();
        private static readonly string _typeName = OverlayButtonType.Overlays.GetDescription();
        private const OverlayButtonType OverlayButtonType = Button.OverlayButtonType.Overlays;

        public OverlayButtonType Type { get; }

        public BaseOverlaysTabContent() : base(_title, _typeName)
        {
        }

        public virtual void Dispose()
        {
        }
    }
}
