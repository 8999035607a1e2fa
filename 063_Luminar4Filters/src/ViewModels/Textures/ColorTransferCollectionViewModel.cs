/*
 * Supplies the colour-transfer texture list: the base collection with the add tile placed first,
 * so textures added later land at index 1 just after it, and each resource wrapped in a
 * ColorTransferTextureViewModel.
 */
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Infrastructure.Interfaces;
using Luminar4.Filters.Interfaces;
using Luminar4.Filters.Models.Textures;
using Prism.Events;

namespace Luminar4.Filters.ViewModels.Textures
{
    public class ColorTransferCollectionViewModel : BaseTextureItemsCollectionViewModel
    {
        protected override bool IsAddNewTextureToEnd => false;

        public ColorTransferCollectionViewModel(
            ITexturesModel model,
            ITexturesStorage storage,
            TextureLoader textureLoader,
            IPreviewLoader previewLoader,
            IEventAggregator eventAggregator,
            IProcessingStatusReporter processingReporter)
            : base(model, storage, textureLoader, previewLoader, eventAggregator, processingReporter)
        {
        }

        /// <summary>
        /// The event aggregator is accepted but not passed on; the item receives only model,
        /// resource, preview loader and reporter.
        /// </summary>
        protected override BaseImageTextureViewModel CreateImageTextureViewModel(ITexturesModel model, ResourceInfo resourceInfo, IPreviewLoader previewLoader, IEventAggregator eventAggregator, IProcessingStatusReporter processingReporter)
        {
            return new ColorTransferTextureViewModel(model, resourceInfo, previewLoader, processingReporter);
        }
    }
}
