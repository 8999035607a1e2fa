/*
 * Exposes the single LayersViewModel it was given as the Layers tab, with a label translated on
 * each read. Click and SetHighlight do nothing, and SetCurrentLayer forwards the layer to that tab
 * view model.
 */
using Common.Infrastructure.ImageProcessing.Layers;
using Luminar.Filters.Tabs.Buttons;
using Luminar5.UI.ViewModels.LeftPanel.Layers;
using Common.Localizer.Helpers;

namespace Luminar5.UI.ViewModels.LeftPanel
{
    internal class LayersTabButtonViewModel : ITabButton<LayersViewModel>
    {
        private readonly LayersViewModel _layersTabViewModel;

        public LayersTabButtonViewModel(LayersViewModel layersTabViewModel)
        {
            _layersTabViewModel = layersTabViewModel;
        }

        public string TabButtonName => "Layers".Translate();

        public LayersViewModel GetTab()
        {
            return _layersTabViewModel;
        }

        public void Click()
        {
        }

        /// <summary>
        /// Plain storage; nothing in this class reacts when it changes.
        /// </summary>
        public bool IsChecked { get; set; }

        /// <inheritdoc/>
        public void SetHighlight()
        {
        }

        public void SetCurrentLayer(LayerInfo layerInfo)
        {
            _layersTabViewModel.SetCurrentLayer(layerInfo);
        }
    }
}
