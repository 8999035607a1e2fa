using Common.Infrastructure.ImageProcessing;
using Luminar5.Core.Overlays.Models;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Base;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Factories;
using Luminar5.UI.ViewModels.RightPanel.Templates.Navigation;
using Prism.Events;

namespace Luminar5.UI.ViewModels.RightPanel.Overlays
{
    /// <summary>
    /// View model for overlay category.
    /// </summary>
    internal class OverlayCategoryViewModel : SeeAllOverlayCategoryViewModel
    {
        /// <inheritdoc />
        public OverlayCategoryViewModel(IOverlayCategoryModel categoryModel, 
            OverlayTabsFactory categoryDetailsFactory, 
            ILayersTabNavigator overlaysNavigator, 
            OverlayViewModelsFactory overlayViewModelsFactory, 
            IEventAggregator eventAggregator, IImageComposerStorage composerStorage) 
            : base(categoryModel, overlayViewModelsFactory, overlaysNavigator, categoryDetailsFactory, eventAggregator, composerStorage)
        {
        }
    }
}
