/*
 * Image texture item type with no behaviour of its own: its constructor passes the model, resource
 * info, preview loader and status reporter unchanged to BaseImageTextureViewModel.
 */
using Luminar4.Filters.Models.Textures;
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Infrastructure.Interfaces;

namespace Luminar4.Filters.ViewModels.Textures
{
    public class ColorTransferTextureViewModel : BaseImageTextureViewModel
    {
        public ColorTransferTextureViewModel(ITexturesModel model, ResourceInfo resourceInfo,
            IPreviewLoader previewLoader, IProcessingStatusReporter processingReporter)
            : base(model, resourceInfo, previewLoader, processingReporter)
        {
        }
    }
}
