/*
 * Opens images at a requested size under a cancellation token. The three open calls share flags
 * for raw development, preview and fast raw preview, plus a loader id that defaults to -1. They
 * differ in what they return. CreateImageInfo builds an ImageInfo from an image that is already
 * open.
 */
using System.Drawing;
using System.Threading;
using Common.Core.DataModels;
using MiplWrapper;

namespace Common.Core.Interfaces
{
    /// <summary>
    /// Opens images for the editor core.
    /// </summary>
    public interface IImageLoader
    {
        long LoaderId { get; }

        IMiplImage LoadImage(string path, Size size, CancellationToken cancellationToken, bool isRawDevelopApply, bool isPreview = false, bool isFastRawPreview = false, long loaderId = -1);

        MiplImageLoadResult OpenImage(string path, Size size, CancellationToken cancellationToken, bool isRawDevelopApply, bool isPreview = false, bool isFastRawPreview = false, long loaderId = -1);

        IMiplImage OpenThumbnail(string imagePath, Size requestedSize, CancellationToken cancellationToken, bool isRawDevelopApply, bool isPreview = false, bool isFastRawPreview = false, long loaderId = -1);

        ImageInfo CreateImageInfo(IMiplImage image, string path, CancellationToken token);
    }
}
