/*
 * Texture item view model for overlay textures that adds no behaviour of its own. It passes its
 * model, resource, preview loader and processing status reporter straight to the base constructor.
 */
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Infrastructure.Interfaces;
using Luminar4.Filters.Models.Textures;

namespace Luminar4.Filters.ViewModels.Textures
{
    public class OverlayTextureViewModel : BaseImageTextureViewModel
    {
        public OverlayTextureViewModel(ITexturesModel model, ResourceInfo resourceInfo,
            IPreviewLoader previewLoader, IProcessingStatusReporter processingReporter) : base(model, resourceInfo, previewLoader, processingReporter)
        {
        }
    }
}
