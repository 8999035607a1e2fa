/*
 * Relays navigation requests to subscribers. Navigate raises Navigated with the given tab content,
 * and NavigateBack raises BackNavigated. Neither does anything when no handler is attached,
 * because of the null-conditional invoke.
 */
using System;
using Luminar.Filters.Tabs;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Base;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Container;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Factories;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Tabs;

namespace Luminar5.UI.ViewModels.RightPanel.Overlays.Navigation
{
    internal class OverlaysNavigator : ITabNavigator<BaseOverlaysTabContent>
    {
        private readonly OverlayDetailsFactory _overlayDetailsFactory;

        public event Action<BaseOverlaysTabContent>? Navigated;
        public event Action? BackNavigated;

        public OverlaysNavigator(OverlayDetailsFactory overlayDetailsFactory)
        {
            _overlayDetailsFactory = overlayDetailsFactory;
        }

        public void Navigate(BaseOverlaysTabContent tabContent)
        {
            Navigated?.Invoke(tabContent);
        }

        public void NavigateBack()
        {
            BackNavigated?.Invoke();
        }

        /// <summary>
        /// Returns true once any handler is attached to Navigated. Subscribers to BackNavigated are
        /// not taken into account.
        /// </summary>
        public bool CanNavigate()
        {
            return Navigated != null;
        }
    }
}
