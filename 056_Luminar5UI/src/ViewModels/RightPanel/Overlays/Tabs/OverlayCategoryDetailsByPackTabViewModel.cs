/*
 * Tab content that builds a category details view model from the factory on the first navigation
 * and keeps it across later navigations. When the tab is left, it disposes that view model and
 * drops it.
 */
using Common.Infrastructure.ImageProcessing;
using Luminar5.Core.Overlays.Models;
using Luminar5.UI.ViewModels.LeftPanel.Base;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Base;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Factories;

namespace Luminar5.UI.ViewModels.RightPanel.Overlays.Tabs
{
    /// <summary>
    /// View model with tabs for overlays Details section.
    /// </summary>
    internal class OverlayCategoryDetailsByPackTabViewModel : BaseLayersTabContent
    {
        private readonly IOverlayCategoryModel _categoryModel;
        private readonly OverlayCategoryDetailsViewModelsFactory _detailsFactory;
        private BaseOverlayCategoryViewModel? _detailsViewModel;
        
        /// <inheritdoc />
        public BaseOverlayCategoryViewModel? DetailsViewModel {
            get => _detailsViewModel;
            private set => SetProperty(ref _detailsViewModel, value);
        }

        /// <inheritdoc />
        public OverlayCategoryDetailsByPackTabViewModel(IOverlayCategoryModel categoryModel, OverlayCategoryDetailsViewModelsFactory detailsFactory)
        {
            _categoryModel = categoryModel;
            _detailsFactory = detailsFactory;
        }

        /// <inheritdoc />
        public override void OnNavigateTo()
        {
            // The null check makes repeated OnNavigateTo calls reuse the existing details, and it
            // also skips base.OnNavigateTo for those calls.
            if (DetailsViewModel == null)
            {
                DetailsViewModel = _detailsFactory.CreateOverlayCategoryTab(_categoryModel);
                base.OnNavigateTo();
            }
        }

        /// <inheritdoc />
        public override void OnNavigateFrom()
        {
            DetailsViewModel?.Dispose();
            // Clears the backing field directly, so no property change for DetailsViewModel is
            // raised; the next OnNavigateTo sees null and builds a fresh one.
            _detailsViewModel = null;
            base.OnNavigateFrom();
        }
    }
}
