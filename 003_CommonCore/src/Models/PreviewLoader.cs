/*
 * Opens image files through a single MiplImageReader and turns them into WPF bitmaps at the sizes
 * callers request. Every preview method goes through GetThumbnail with NEW_RAW_READ and disposes
 * the opened image once the bitmap is made, so only the WPF frame or source leaves the method. An
 * unreadable file gives null, an empty dictionary, or a result holding null, depending on the
 * method.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Media.Imaging;
using Common.Core.Images.Bitmap;
using Common.Core.Interfaces;
using Common.Infrastructure.Images;
using MiplWrapper;

namespace Common.Core.Models
{
    /// <summary>
    /// Reads small previews of image files through the image engine.
    /// </summary>
    public class PreviewLoader : IPreviewLoader
    {
        /// <summary>
        /// One reader per loader, reused for every file this instance opens.
        /// </summary>
        private readonly MiplImageReader _reader = new MiplImageReader(new ResultFactory(), null);

        /// <summary>
        /// The image read at a size fitting the requested one; null when it cannot be read.
        /// </summary>
        public IMiplImage GetThumbnail(string fileName, Size requestedSize, ImageOpenFlagWrapper flag)
        {
            var result = _reader.OpenImage(fileName, new Common.ImageProcessing.Primitives.IntSize(requestedSize.Width, requestedSize.Height), flag, -1, string.Empty).GetData();
            // Any code other than IR_OK gives null. The caller owns a returned image and must
            // dispose it, as every method here does.
            return result.LoadResult == MiplReaderErrorCode.IR_OK ? result.Image : null;
        }

        public BitmapFrame GetPreview(string fileName, Size requestedSize)
        {
            using (var image = GetThumbnail(fileName, requestedSize, ImageOpenFlagWrapper.NEW_RAW_READ))
            {
                return image == null ? null : BitmapFrame.Create(image.GetThumbnail(requestedSize));
            }
        }

        public IPreviewImage GetPreview(string fileName, Common.ImageProcessing.Primitives.IntSize size, bool allowUpscale)
        {
            var requestedSize = new Size(size.Width, size.Height);
            using (var image = GetThumbnail(fileName, requestedSize, ImageOpenFlagWrapper.NEW_RAW_READ))
            {
                var data = image?.GetImageData();
                if (data == null)
                {
                    return null;
                }

                // For a 400×300 request, a 200×150 image with allowUpscale false keeps its own
                // size, and Size.Empty is passed. With allowUpscale true, or for an 800×600 image,
                // the requested size is passed.
                var keepsSize = !allowUpscale && data.Width <= size.Width && data.Height <= size.Height;
                return new BitmapPreviewImage(BitmapFrame.Create(data.GetImage(keepsSize ? Size.Empty : requestedSize)), null, null);
            }
        }

        public BitmapFrame GetPreviewFromImageData(MiplImageData data, Size size)
        {
            return data == null ? null : BitmapFrame.Create(data.GetImage(size));
        }

        public IResult<BitmapSource> GetThumbnailNative(string fileName, Common.ImageProcessing.Primitives.IntSize size)
        {
            var requestedSize = new Size(size.Width, size.Height);
            using (var image = GetThumbnail(fileName, requestedSize, ImageOpenFlagWrapper.NEW_RAW_READ))
            {
                // An unreadable file yields a Result that wraps null, rather than a null Result.
                return new Result<BitmapSource>().SetResult(image?.GetThumbnail(requestedSize));
            }
        }

        /// <summary>
        /// A preview for each size, under its index in the list.
        /// </summary>
        public Dictionary<int, BitmapSource> GetPreviews(string fileName, IList<Size> sizes)
        {
            var previews = new Dictionary<int, BitmapSource>();
            // The file is opened once, with Size.Empty, and every size is taken from that one
            // image. Keys are list indexes, so sizes of 64×64 and 256×256 give keys 0 and 1. An
            // unreadable file gives an empty dictionary.
            using (var image = GetThumbnail(fileName, Size.Empty, ImageOpenFlagWrapper.NEW_RAW_READ))
            {
                if (image != null)
                {
                    for (var i = 0; i < sizes.Count; i++)
                    {
                        previews[i] = image.GetThumbnail(sizes[i]);
                    }
                }
            }

            return previews;
        }
    }
}
