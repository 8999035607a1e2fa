/*
 * A category view model with no behaviour of its own: the constructor hands everything to
 * BaseOverlayCategoryViewModel. The details factory builds it for Generic categories.
 */
using Common.Infrastructure.ImageProcessing;
using Luminar5.Core.Overlays.Models;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Base;
using Prism.Events;

namespace Luminar5.UI.ViewModels.RightPanel.Overlays.Factories
{
    internal class OverlayCategoryDetailsViewModel : BaseOverlayCategoryViewModel
    {
        public OverlayCategoryDetailsViewModel(IOverlayCategoryModel categoryModel, OverlayViewModelsFactory overlayViewModelsFactory, IEventAggregator eventAggregator, IImageComposerStorage composerStorage) : base(categoryModel, overlayViewModelsFactory, eventAggregator, composerStorage)
        {
        }
    }
}
