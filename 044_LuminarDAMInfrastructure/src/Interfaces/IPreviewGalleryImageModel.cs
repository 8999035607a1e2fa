/*
 * Anything in the gallery that exposes a preview image.
 */
using Common.Infrastructure.Images;

namespace Luminar.DAM.Infrastructure.Interfaces;

public interface IPreviewGalleryImageModel
{
    IPreviewImage PreviewImage { get; }
}
