/*
 * Sky image texture item with no behaviour of its own. SkyItemsCollectionViewModel creates it, and
 * SetCategories groups items of this type by Category.
 */
using Luminar4.Filters.Models.Textures;
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Infrastructure.Interfaces;

namespace Luminar4.Filters.ViewModels.Textures
{
    public class SkyTextureViewModel : BaseImageTextureViewModel
    {
        public SkyTextureViewModel(ITexturesModel model, ResourceInfo resourceInfo,
            IPreviewLoader previewLoader, IProcessingStatusReporter processingReporter)
            : base(model, resourceInfo, previewLoader, processingReporter)
        {
        }
    }
}
