/*
 * Chooses which tab view model shows an overlay category and gives each one the shared
 * OverlayCategoryDetailsViewModelsFactory.
 */
using Luminar5.Core.Overlays.Loaders;
using Luminar5.Core.Overlays.Models;
using Luminar5.Core.Overlays.Providers;
using Luminar5.UI.ViewModels.LeftPanel.Base;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Tabs;
using Prism.Events;

namespace Luminar5.UI.ViewModels.RightPanel.Overlays.Factories
{
    internal class OverlayTabsFactory
    {
        private readonly OverlayCategoryDetailsViewModelsFactory _detailsViewModelsFactory;

        public OverlayTabsFactory(OverlayCategoryDetailsViewModelsFactory detailsViewModelsFactory)
        {
            _detailsViewModelsFactory = detailsViewModelsFactory;
        }

        public BaseLayersTabContent CreateOverlayCategoryTab(IOverlayCategoryModel categoryModel)
        {
            // Collection and Pack get the by-pack tab. Every other type, including User and
            // Generic, falls through to the default tab, so unlike the other factories here no
            // OverlayType value throws.
            return categoryModel.OverlayType switch
            {
                OverlayType.Collection => new OverlayCategoryDetailsByPackTabViewModel(categoryModel, _detailsViewModelsFactory),
                OverlayType.Pack => new OverlayCategoryDetailsByPackTabViewModel(categoryModel, _detailsViewModelsFactory),
                _ => new OverlayCategoryDetailsTabViewModel(categoryModel, _detailsViewModelsFactory),
            };
        }
    }
}
