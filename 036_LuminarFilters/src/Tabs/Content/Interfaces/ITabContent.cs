using System;
using System.Threading.Tasks;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing.Layers;

namespace Luminar.Filters.Tabs.Content.Interfaces
{
    /// <summary>
    /// A page of a tabbed panel; TypeName matches it to its tab button.
    /// </summary>
    public interface ITabContent
    {
        string TypeName { get; }

        bool IsSelected { get; }

        event Action<bool> VisibilityChanged;

        void SetCurrentLayer(LayerInfo layerInfo);

        Task OnNavigateToModuleAsync(NavigationToViewEnum currentMode);

        /// <summary>
        /// Called when the tab is selected, after OnNavigateFrom on the tab being left.
        /// </summary>
        void OnNavigateTo();

        void OnNavigateFrom();
    }

    public interface ITabContent<out TTabTypeEnum> : ITabContent where TTabTypeEnum : struct, Enum
    {
        TTabTypeEnum Type { get; }
    }
}
