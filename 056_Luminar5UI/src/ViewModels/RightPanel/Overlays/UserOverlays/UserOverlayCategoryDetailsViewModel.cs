/*
 * Details view for the user-content category. It puts an add-new-overlay tile in front of the
 * overlay children the base class produces, so the tile always comes first in the list.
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
using Prism.Events;

namespace Luminar5.UI.ViewModels.RightPanel.Overlays.UserOverlays
{
    /// <summary>
    /// View model for user content category.
    /// </summary>
    internal class UserOverlayCategoryDetailsViewModel : BaseOverlayCategoryViewModel
    {
        private readonly AddNewOverlayViewModel _addNewOverlayViewModel;
        
        /// <inheritdoc />
        public UserOverlayCategoryDetailsViewModel(IOverlayCategoryModel categoryModel, 
            OverlayViewModelsFactory overlayViewModelsFactory, 
            IOverlaysLoader overlaysLoader, IEventAggregator eventAggregator, IImageComposerStorage composerStorage) 
            : base(categoryModel, overlayViewModelsFactory, eventAggregator, composerStorage)
        {
            // Created once per view model, so every CreateChildren call returns this same
            // instance.
            _addNewOverlayViewModel = new AddNewOverlayViewModel(overlaysLoader);
        }

        /// <inheritdoc />
        protected override IEnumerable<IDisposable> CreateChildren()
        {
            // The IDisposable type argument makes ToSingleItemArray return a sequence of the
            // base's element type, which lets Concat join it to the base children.
            return _addNewOverlayViewModel.ToSingleItemArray<IDisposable>().Concat(base.CreateChildren());
        }
    }
}
