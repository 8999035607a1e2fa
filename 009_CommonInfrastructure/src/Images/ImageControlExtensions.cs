/*
 * Saves the bitmap an image control shows as a JPEG on a pool thread. It reports the outcome as a
 * bool and logs failures instead of throwing.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Common.Infrastructure.Logics.Loggers;

namespace Common.Infrastructure.Images
{
    public static class ImageControlExtensions
    {
        /// <summary>
        /// Writes the image as a JPEG file; false when it has no bitmap or the file cannot be
        /// written.
        /// </summary>
        public static Task<bool> SaveToJpgAsync(this IImageControl image, string fileName)
        {
            // A null control, or a source that is not a BitmapSource such as a DrawingImage,
            // yields an already completed false without starting any work.
            if (image?.Source is not BitmapSource bitmap)
            {
                return Task.FromResult(false);
            }

            // The bitmap is read on a pool thread, so it must be frozen or otherwise free of
            // thread affinity. If it is not, the exception lands in the catch below and the result
            // is false.
            return Task.Run(() =>
            {
                try
                {
                    var encoder = new JpegBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(bitmap));
                    // File.Create overwrites an existing file, and the using closes it before true
                    // is returned.
                    using var stream = File.Create(fileName);
                    encoder.Save(stream);
                    return true;
                }
                catch (Exception ex)
                {
                    Log.Warning($"Could not save image to {fileName}", ex);
                    return false;
                }
            });
        }
    }
}
