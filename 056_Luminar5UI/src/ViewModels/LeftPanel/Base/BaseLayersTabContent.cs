/*
 * Base content for a layers-panel tab. Every instance reports the Layers type, and the Layers
 * description serves as both its title and its type name. Dispose is virtual and empty, so derived
 * tabs can add cleanup.
 */
using Common.Infrastructure.Common.Extensions;
using Luminar.Filters.Tabs.Base;
using Luminar.Filters.Tabs.Content.Interfaces;
using Luminar5.UI.ViewModels.LeftPanel.Button;

namespace Luminar5.UI.ViewModels.LeftPanel.Base
{
    public class BaseLayersTabContent : BaseTabContent, ITabContent<LayerButtonType>
    {
        private const LayerButtonType OverlayButtonType = LayerButtonType.Layers;

        /// <summary>
        /// These static values are ready before any instance exists, so the base constructor call
        /// can use them.
        /// </summary>
        private static readonly string _title = LayerButtonType.Layers.GetDescription();
        private static readonly string _typeName = LayerButtonType.Layers.GetDescription();

        public LayerButtonType Type => OverlayButtonType;

        public BaseLayersTabContent()
            : base(_title, _typeName)
        {
        }

        public virtual void Dispose()
        {
        }
    }
}
