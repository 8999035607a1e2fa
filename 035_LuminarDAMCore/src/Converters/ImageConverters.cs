/*
 * Turns a preview image into common image info for rendering, but only for a bitmap preview with a
 * source. Every other case yields null.
 */
namespace Luminar.DAM.Core.Converters;

using Common.Core.Images.Bitmap;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Images;
using MiplWrapper;

public static class ImageConverters
{
    public static ICommonImageInfo GetCommonImageInfo(IPreviewImage previewImage, string colorProfile)
    {
        ICommonImageInfo commonImageInfo = null;
        // Non-bitmap previews skip this branch and return null.
        if (previewImage is BitmapPreviewImage bitmapPreviewImage)
        {
            commonImageInfo = bitmapPreviewImage.Source != null ? MiplGLRenderer.CreatedNewImageInfo(bitmapPreviewImage.Source, colorProfile) : null;
        }

        return commonImageInfo;
    }
}
