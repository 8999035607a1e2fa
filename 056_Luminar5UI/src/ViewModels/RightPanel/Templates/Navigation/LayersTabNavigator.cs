using System;
using Luminar4.Filters.Models.Filters;
using Luminar5.UI.ViewModels.LeftPanel.Base;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Factories;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.Navigation
{
    /// <summary>
    /// Forwards navigation between layer tab contents as events, as the overlays navigator does;
    /// the tab container that subscribes switches the page. An overlay's details open as a new
    /// details tab.
    /// </summary>
    internal class LayersTabNavigator : ILayersTabNavigator
    {
        private readonly OverlayDetailsFactory _overlayDetailsFactory;

        public event Action<BaseLayersTabContent> Navigated;
        public event Action BackNavigated;

        public LayersTabNavigator(OverlayDetailsFactory overlayDetailsFactory)
        {
            _overlayDetailsFactory = overlayDetailsFactory;
        }

        public void Navigate(BaseLayersTabContent tabContent)
        {
            Navigated?.Invoke(tabContent);
        }

        public void NavigateBack()
        {
            BackNavigated?.Invoke();
        }

        public void NavigateToOverlayDetails(OverlayFilterModel filter)
        {
            Navigate(_overlayDetailsFactory.CreateOverlayDetailsTab(filter));
        }

        public bool CanNavigate()
        {
            return Navigated != null;
        }
    }
}
