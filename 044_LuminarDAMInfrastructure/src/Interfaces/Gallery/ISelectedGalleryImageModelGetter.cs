/*
 * Exposes one read-only property, the current gallery image as a preview model.
 */
namespace Luminar.DAM.Infrastructure.Interfaces.Gallery;

public interface ISelectedGalleryImageModelGetter
{
	IPreviewGalleryImageModel CurrentGalleryImage { get; }
}
