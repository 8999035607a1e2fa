/*
 * Tab button for the all-masks tab. It keeps the tab view model given to its constructor and hands
 * it back from GetTab, so the tab framework can reach the tab through its button.
 */
using Common.Infrastructure.ImageProcessing.Layers;
using Luminar.Filters.Tabs.Buttons;
using Luminar5.UI.ViewModels.RightPanel.Masking.Tabs;

namespace Luminar5.UI.ViewModels.RightPanel.Masking
{
    internal class AllMasksTabButtonViewModel : ITabButton<AllMasksTabViewModel>
    {
        private readonly AllMasksTabViewModel _tabViewModel;

        public string TabButtonName { get; }
        public bool IsChecked { get; set; }

        public AllMasksTabButtonViewModel(AllMasksTabViewModel tabViewModel)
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
        /// Returns the constructor's instance, so every call yields the same tab view model.
        /// </summary>
        public AllMasksTabViewModel GetTab()
        {
            return _tabViewModel;
        }
    }
}
