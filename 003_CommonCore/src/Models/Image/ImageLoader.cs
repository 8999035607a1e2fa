/*
 * Opens full images and thumbnails through its own CommonWrapper, turning three booleans into an
 * ImageOpenFlagWrapper value. LoadImage calls OpenImage and turns any reader code other than
 * success into null. OpenThumbnail checks cancellation before and after the open, reads the image
 * size first to choose which side bounds the thumbnail, and opens only a path that exists.
 * CreateImageInfo builds metadata with ImageInfoModel and then sets the colour depth read from the
 * path.
 */
using System.Drawing;
using System.IO;
using System.Threading;
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.MiplModels;
using MiplWrapper;

namespace Common.Core.Models.Image
{
    public class ImageLoader : IImageLoader
    {
        /// <summary>
        /// Kept from the constructor; the methods below pass their own loaderId argument to the
        /// wrapper, not this value.
        /// </summary>
        public long LoaderId { get; }

        private readonly CommonWrapper _commonWrapper = new CommonWrapper();

        public ImageLoader(long loaderId = -1)
        {
            LoaderId = loaderId;
        }

        public IMiplImage LoadImage(string path, Size size, CancellationToken cancellationToken, bool isRawDevelopApply,
            bool isPreview = false, bool isFastRawPreview = false, long loaderId = -1)
        {
            var imageLoadResult = OpenImage(path, size, cancellationToken, isRawDevelopApply, isPreview,
                isFastRawPreview, loaderId);
            // The reader's error code is dropped here, so a missing file and a failed decode both
            // come back as null; call OpenImage to see the code.
            if (imageLoadResult.LoadResult != MiplReaderErrorCode.ERROR_CODE_SUCCESS)
            {
                return null;
            }
            return imageLoadResult.Image;
        }

        public MiplImageLoadResult OpenImage(string path, Size size, CancellationToken cancellationToken,
            bool isRawDevelopApply, bool isPreview = false, bool isFastRawPreview = false, long loaderId = -1)
        {
            var flag = CreateImageOpenFlags(isRawDevelopApply, isPreview, isFastRawPreview);
            return _commonWrapper.OpenImage(path, size, flag, cancellationToken, loaderId);
        }

        public IMiplImage OpenThumbnail(string imagePath, Size requestedSize, CancellationToken cancellationToken, bool isRawDevelopApply,
            bool isPreview = false, bool isFastRawPreview = false, long loaderId = -1)
        {
            // Throws before any file access, so a request cancelled while queued does no work.
            cancellationToken.ThrowIfCancellationRequested();
            ImageOpenFlagWrapper flag = CreateImageOpenFlags(isRawDevelopApply, isPreview, isFastRawPreview);

            // The size is read from the path before the File.Exists check below.
            Size sizeToFitImageToRequestedSize = GetSizeToFitImageToRequestedSize(imagePath, requestedSize);

            IMiplImage image = File.Exists(imagePath)
                ? _commonWrapper.OpenThumbnail(imagePath, sizeToFitImageToRequestedSize, flag)
                : null;
            // Checked again after the open, so a request cancelled during the open throws and the
            // opened thumbnail is not returned.
            cancellationToken.ThrowIfCancellationRequested();
            return image;
        }

        public ImageInfo CreateImageInfo(IMiplImage image, string path, CancellationToken token)
        {
            var imageInfoModel = new ImageInfoModel();
            var imageInfo = imageInfoModel.GetImageInfo(image, path, token);
            // Overwrites whatever ColorDepth ImageInfoModel set, using the file on disk rather
            // than the decoded image.
            imageInfo.ColorDepth = _commonWrapper.GetColorDepth(path);
            return imageInfo;
        }

        private Size GetSizeToFitImageToRequestedSize(string imagePath, Size requestedSize)
        {
            Size imageSize = _commonWrapper.GetImageSize(imagePath);
            // Only the side that bounds the fit is requested, and the other is passed as -1. For a
            // 4000×3000 image and a 200×150 request the result is (200, -1); for 3000×4000 it is
            // (-1, 150). Square images take the height branch.
            return imageSize.Width <= imageSize.Height ? new Size(-1, requestedSize.Height) : new Size(requestedSize.Width, -1);
        }

        public static ImageOpenFlagWrapper CreateImageOpenFlags(bool isRawDevelopApply, bool isPreview,
            bool isFastRawPreview)
        {
            // Preview replaces Default by assignment, and the other two flags are OR'ed on top.
            // For example, isPreview with isFastRawPreview gives Preview | FastRawPreview.
            var flag = ImageOpenFlagWrapper.Default;
            if (isPreview)
            {
                flag = ImageOpenFlagWrapper.Preview;
            }
            if (isRawDevelopApply)
            {
                flag |= ImageOpenFlagWrapper.RawDevelopApply;
            }
            if (isFastRawPreview)
            {
                flag |= ImageOpenFlagWrapper.FastRawPreview;
            }
            return flag;
        }
    }
}
