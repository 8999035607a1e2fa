/*
 * Tab button for the brush tab. It stores the brush tab view model passed to its constructor and
 * returns it from GetTab, linking the button to its tab.
 */
using Common.Infrastructure.ImageProcessing.Layers;
using Luminar.Filters.Tabs.Buttons;
using Luminar5.UI.ViewModels.RightPanel.Masking.Tabs;

namespace Luminar5.UI.ViewModels.RightPanel.Masking
{
    public class BrushTabButtonViewModel : ITabButton<BrushTabViewModel>
    {
        private readonly BrushTabViewModel _tabViewModel;

        public string TabButtonName { get; }
        public bool IsChecked { get; set; }

        public BrushTabButtonViewModel(BrushTabViewModel tabViewModel)
        {
            _tabViewModel = tabViewModel;
        }

        public void Click()
        {
        }

        public void SetHighlight()
        {
        }

        public void SetCurrentLayer(LayerInfo layerInfo)
        {
        }
        
        /// <summary>
        /// Each call returns the instance given to the constructor, including null if null was
        /// passed.
        /// </summary>
        public BrushTabViewModel GetTab()
        {
            return _tabViewModel;
        }
    }
}
