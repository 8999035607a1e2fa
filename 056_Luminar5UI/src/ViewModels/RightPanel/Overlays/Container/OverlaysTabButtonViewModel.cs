/*
 * The tab button for the overlays panel. It holds the OverlaysTabViewModel it was built with,
 * returns that same instance from GetTab, and passes the current layer on to it. Its name is
 * fixed, and IsChecked is a plain settable flag with no side effects in this class.
 */
using Common.Infrastructure.ImageProcessing.Layers;
using Luminar.Filters.Tabs.Buttons;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Tabs;

namespace Luminar5.UI.ViewModels.RightPanel.Overlays.Container
{
    internal class OverlaysTabButtonViewModel : ITabButton<OverlaysTabViewModel>
    {
        private readonly OverlaysTabViewModel _overlaysTabViewModel;

        public string TabButtonName { get; } = "Overlays";

        public OverlaysTabButtonViewModel(OverlaysTabViewModel overlaysTabViewModel)
        {
            _overlaysTabViewModel = overlaysTabViewModel;
        }

        public OverlaysTabViewModel GetTab()
        {
            return _overlaysTabViewModel;
        }

        public void Click()
        {
        }

        public bool IsChecked { get; set; }

        public void SetHighlight()
        {
        }

        public void SetCurrentLayer(LayerInfo layerInfo)
        {
            _overlaysTabViewModel.SetCurrentLayer(layerInfo);
        }
    }
}
