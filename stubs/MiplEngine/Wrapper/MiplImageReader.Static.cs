// Stand-in for the engine's reader calls that need no reader (part of the image engine, not
// rebuilt): no thumbnails or metadata; images are written through StbImageWriteSharp (PNG, JPEG)
// and the WPF encoders (TIFF, GIF).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using Common.ImageProcessing.Primitives;

namespace MiplWrapper
{
    /// <summary>
    /// The reader's calls that need no reader of their own: sizes, thumbnails, metadata and
    /// writing images to files.
    /// </summary>
    public partial class MiplImageReader
    {
        private static readonly MiplImageReader SharedReader = new MiplImageReader(new ResultFactory(), null);

        /// <summary>
        /// Reads the file; the size asked for is a hint the stand-in engine does not use.
        /// </summary>
        public static MiplImageLoadResult OpenImage(string fileName, Size requestedSize, ImageOpenFlagWrapper flags, long id)
        {
            return SharedReader.OpenImage(fileName, new IntSize(requestedSize.Width, requestedSize.Height), flags, id, string.Empty).GetData();
        }

        /// <summary>
        /// The image's size, or Size.Empty when it cannot be read.
        /// </summary>
        public static Size GetImageSize(string fileName)
        {
            var result = SharedReader.OpenImage(fileName, -1).GetData();
            if (result.LoadResult != MiplReaderErrorCode.IR_OK)
            {
                return Size.Empty;
            }

            using (var image = result.Image)
            {
                return image.GetSize();
            }
        }

        /// <summary>
        /// Bits per channel; the stand-in engine reads every image with eight.
        /// </summary>
        public static int GetColorDepth(string fileName)
        {
            return GetImageSize(fileName).IsEmpty ? 0 : 8;
        }

        /// <summary>
        /// The thumbnail the file carries; the stand-in engine reads none, so callers open the
        /// image itself.
        /// </summary>
        public static IMiplImage OpenThumbnail(string fileName, Size requestedSize)
        {
            return null;
        }

        /// <summary>
        /// Shooting data of a bracket; the stand-in engine reads no metadata, so every value is
        /// unknown.
        /// </summary>
        public static BatchExifData ReadBatchExif(string fileName)
        {
            return new BatchExifData();
        }

        /// <summary>
        /// The stand-in engine reads no camera or shot data, only the image's size; null when the
        /// file cannot be read as an image.
        /// </summary>
        public static ExifDataWrapper ReadMetadata(string path)
        {
            var size = GetImageSize(path);
            return size.IsEmpty ? null : new ExifDataWrapper { Width = size.Width, Height = size.Height };
        }

        public static bool WriteImageToFile(IMiplImage image, MiplExportParameters parameters)
        {
            return WriteImageToFile(new List<IMiplImage> { image }, parameters);
        }

        /// <summary>
        /// Writes the images, the first at the bottom, flattened into one file of the requested
        /// type. The stand-in engine keeps no layers in a file, so the top image is written.
        /// </summary>
        public static bool WriteImageToFile(List<IMiplImage> layers, MiplExportParameters parameters)
        {
            var image = layers?.LastOrDefault(layer => layer != null);
            if (image == null || string.IsNullOrEmpty(parameters?.FileName))
            {
                return false;
            }

            switch (parameters.Ext)
            {
                case ExportFileTypeEnum.JPG:
                case ExportFileTypeEnum.JPEG:
                case ExportFileTypeEnum.PNG:
                    WriteWithStb(image.GetImageData(), parameters);
                    break;
                case ExportFileTypeEnum.TIF:
                case ExportFileTypeEnum.TIFF:
                case ExportFileTypeEnum.GIF:
                    WriteWithWpf(image, parameters);
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// PNG and JPEG are written by StbImageWriteSharp, from the pixels turned from BGRA to RGBA.
        /// </summary>
        private static void WriteWithStb(MiplImageData image, MiplExportParameters parameters)
        {
            var pixels = (byte[])image.Pixels.Clone();
            for (var index = 0; index < pixels.Length; index += 4)
            {
                (pixels[index], pixels[index + 2]) = (pixels[index + 2], pixels[index]);
            }

            var writer = new StbImageWriteSharp.ImageWriter();
            using (var stream = File.Create(parameters.FileName))
            {
                if (parameters.Ext == ExportFileTypeEnum.PNG)
                {
                    writer.WritePng(pixels, image.Width, image.Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
                }
                else
                {
                    var quality = parameters.Quality <= 1 ? parameters.Quality * 100 : parameters.Quality;
                    writer.WriteJpg(pixels, image.Width, image.Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream,
                        Math.Max(1, Math.Min(100, (int)Math.Round(quality))));
                }
            }
        }

        /// <summary>
        /// TIFF and GIF are written through the WPF encoders.
        /// </summary>
        private static void WriteWithWpf(IMiplImage image, MiplExportParameters parameters)
        {
            BitmapEncoder encoder = parameters.Ext == ExportFileTypeEnum.GIF ? new GifBitmapEncoder() : new TiffBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image.GetImage()));
            using (var stream = File.Create(parameters.FileName))
            {
                encoder.Save(stream);
            }
        }
    }
}
