/*
 * Category tile in the overlays list for user content. It has the same see-all behaviour as other
 * categories, plus an add-new-overlay tile placed before the children the base class builds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.ImageProcessing;
using Luminar5.Core.Overlays.Loaders;
using Luminar5.Core.Overlays.Models;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Base;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Factories;
using Luminar5.UI.ViewModels.RightPanel.Templates.Navigation;
using Prism.Events;

namespace Luminar5.UI.ViewModels.RightPanel.Overlays.UserOverlays
{
    /// <summary>
    /// View model for user content category.
    /// </summary>
    internal class UserOverlayCategoryViewModel : SeeAllOverlayCategoryViewModel
    {
        private readonly AddNewOverlayViewModel _addNewOverlayViewModel;
        
        /// <inheritdoc />
        public UserOverlayCategoryViewModel(IOverlayCategoryModel categoryModel, 
            OverlayTabsFactory categoryDetailsFactory, 
            ILayersTabNavigator overlaysNavigator, 
            OverlayViewModelsFactory overlayViewModelsFactory, 
            IOverlaysLoader overlaysLoader, IEventAggregator eventAggregator, IImageComposerStorage composerStorage) 
            : base(categoryModel, overlayViewModelsFactory, overlaysNavigator, categoryDetailsFactory, eventAggregator, composerStorage)
        {
            // One tile instance lives as long as this view model and is shared by every
            // CreateChildren result.
            _addNewOverlayViewModel = new AddNewOverlayViewModel(overlaysLoader);
        }

        /// <inheritdoc />
        protected override IEnumerable<IDisposable> CreateChildren()
        {
            // The order matters for display: the add tile comes first, then whatever the base
            // returns. For example, base children A and B yield the add tile, A, B.
            return _addNewOverlayViewModel.ToSingleItemArray<IDisposable>().Concat(base.CreateChildren());
        }
    }
}
