/*
 * Declares what a right-panel tab must offer: a type name, selection state, layer updates, a
 * visibility event and navigation hooks. The generic form adds an enum-typed tab kind.
 */
using System;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Infrastructure.Enums;

namespace Luminar.RightPanel.Tabs.Content.Interfaces
{
    public interface ITabContent
    {
        string TypeName { get; }
        bool IsSelected { get; }

        void SetCurrentLayer(ILayer layer);
        event Action<bool> VisibilityChanged;
        void UpdateLayerInfo(ILayer currentLayer);
        Task OnNavigateToModuleAsync(NavigationToViewEnum currentMode);
        void OnNavigateTo();
        void OnNavigateFrom();
    }

    public interface ITabContent<out TTabTypeEnum> : ITabContent where TTabTypeEnum : struct, Enum
    {
        TTabTypeEnum Type { get; }
    }
}
