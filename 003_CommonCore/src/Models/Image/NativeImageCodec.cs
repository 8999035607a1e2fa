using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Common.ImageProcessing.Primitives;

namespace Common.Core.Models.Image
{
    /// <summary>
    ///     <see cref="System.Windows.Media" /> based loading and saving of JPEG preview images.
    /// </summary>
    public static class NativeImageCodec
    {
        /// <summary>
        /// Preview files always use this extension, whatever extension the caller passes.
        /// </summary>
        private const string PreviewExtension = ".jpg";

        /// <summary>
        /// Returns null for an empty path, a missing preview file or any decode failure. It never
        /// throws.
        /// </summary>
        public static BitmapFrame LoadImage(string path)
        {
            try
            {
                //Finding file name
                if (String.IsNullOrEmpty(path))
                {
                    return null;
                }

                // The preview sits next to the given path with its extension replaced, so "a.cr2"
                // is read as "a.jpg".
                path = Path.ChangeExtension(path, PreviewExtension);
                if (!File.Exists(path))
                {
                    return null;
                }
                //Reading Data
                var decoder = new JpegBitmapDecoder(new Uri(path), BitmapCreateOptions.None,
                    BitmapCacheOption.OnLoad);
                // Only the first frame is used. JPEG holds a single frame.
                var bitmapFrame = decoder.Frames[0];
                var converter = new ColorContextConverter();
                // The frame is passed through the color-context converter before it is returned to
                // the caller.
                return converter.Convert(bitmapFrame);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        ///     Saves image to disk as JPEG.
        /// </summary>
        /// <param name="image">BitmapFrame</param>
        /// <param name="path"></param>
        public static bool SaveImage(BitmapFrame image, string path)
        {
            try
            {
                if (image == null)
                {
                    return false;
                }
                if (String.IsNullOrEmpty(path))
                {
                    return false;
                }
                path = Path.ChangeExtension(path, PreviewExtension);
                // Creates any missing folders so that the FileStream can open the target file.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                var encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(image);
                using (var fileSteream = new FileStream(path, FileMode.Create))
                {
                    encoder.Save(fileSteream);
                }
                return true;
            }
            catch (Exception)
            {
                // ignored
            }
            return false;
        }

        /// <summary>
        ///     Saves image to disk as JPEG.
        /// </summary>
        /// <param name="image">BitmapSource</param>
        /// <param name="path"></param>
        public static bool SaveImage(BitmapSource image, string path)
        {
            try
            {
                if (image == null)
                {
                    return false;
                }
                if (String.IsNullOrEmpty(path))
                {
                    return false;
                }
                path = Path.ChangeExtension(path, PreviewExtension);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                var encoder = new JpegBitmapEncoder();

                // A plain BitmapSource must be wrapped in a frame before the encoder will accept
                // it.
                var bf = BitmapFrame.Create(image);
                encoder.Frames.Add(bf);
                using (var fileSteream = new FileStream(path, FileMode.Create))
                {
                    encoder.Save(fileSteream);
                }
                return true;
            }
            catch (Exception)
            {
                // ignored
            }
            return false;
        }

        /// <summary>
        /// Decodes an image file's bytes (a cached preview) into a frozen frame; null when they
        /// are no image.
        /// </summary>
        public static BitmapFrame LoadImageFromStream(Stream stream)
        {
            try
            {
                var frame = BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                frame.Freeze();
                return frame;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Copies an engine image's BGRA pixels into a frozen frame; null for no image.
        /// </summary>
        public static BitmapFrame CreateBitmapFrame(ICommonImageInfo image)
        {
            if (image == null || image.Size.Width <= 0 || image.Size.Height <= 0)
            {
                return null;
            }

            var source = BitmapSource.Create(image.Size.Width, image.Size.Height, 96, 96, PixelFormats.Bgra32, null,
                image.GetImageData(), image.SizeInBytes, image.RawStride);
            var frame = BitmapFrame.Create(source);
            frame.Freeze();
            return frame;
        }

        /// <summary>
        /// Reads an image file as it is (no extension change), fully loaded and frozen; null when it
        /// cannot be read.
        /// </summary>
        public static BitmapSource LoadBitmapImageFromFile(string path)
        {
            try
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.UriSource = new Uri(path);
                image.EndInit();
                image.Freeze();
                return image;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Writes the image to the path as JPEG of the given quality, making its folder if needed.
        /// </summary>
        public static bool WriteJpeg(BitmapSource image, string path, int JpegQuality)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                var encoder = new JpegBitmapEncoder { QualityLevel = JpegQuality };
                encoder.Frames.Add(BitmapFrame.Create(image));
                using (var stream = new FileStream(path, FileMode.Create))
                {
                    encoder.Save(stream);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
