/*
 * Tab content for a category's details: every navigation to it asks the factory for a new details
 * view model for its category, and leaving it disposes that view model and forgets it.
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
    internal class OverlayCategoryDetailsTabViewModel : BaseLayersTabContent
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
        public OverlayCategoryDetailsTabViewModel(IOverlayCategoryModel categoryModel, OverlayCategoryDetailsViewModelsFactory detailsFactory)
        {
            _categoryModel = categoryModel;
            _detailsFactory = detailsFactory;
        }
        
        /// <inheritdoc />
        public override void OnNavigateTo()
        {
            // Runs on each navigation with no reuse check, so each call assigns a newly created
            // details view model and then lets the base class finish navigation.
            DetailsViewModel = _detailsFactory.CreateOverlayCategoryTab(_categoryModel);
            base.OnNavigateTo();
        }
        
        /// <inheritdoc />
        public override void OnNavigateFrom()
        {
            DetailsViewModel?.Dispose();
            // Writes the field, not the property, so no change notice is raised for
            // DetailsViewModel.
            _detailsViewModel = null;
            base.OnNavigateFrom();
        }
    }
}
