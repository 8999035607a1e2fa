/*
 * Copies an image's BGRA pixel rows out of unmanaged memory into one tightly packed array, one row
 * at a time. It then creates the export folder if needed and passes the pixels, with the export
 * manager's conversion of the export parameters, to the engine's image writer. The writer's result
 * is returned, and false is returned when there is no image data or no parameters.
 */
using System.IO;
using System.Runtime.InteropServices;
using Common.Core.Interfaces;
using Common.Core.Managers;
using Common.Files.Export;
using Common.ImageProcessing.Primitives;
using MiplWrapper;

namespace Common.Core.MiplModels
{
    /// <summary>
    /// Writes a rendered image (8-bit BGRA rows) through the engine's image writer.
    /// </summary>
    public class ImageWriterWrapper : IImageWriterWrapper
    {
        public bool WriteImage(ICommonImageInfo image, ExportParameters parameters)
        {
            // The image data is an address in memory; zero, or a null image, means there is
            // nothing to write.
            var data = image?.GetImageData() ?? 0;
            if (data == 0 || parameters == null)
            {
                return false;
            }

            var width = image.Size.Width;
            var height = image.Size.Height;
            // With no stride given, rows are taken as packed: a width of 100 gives 400 bytes per
            // row.
            var stride = image.RawStride > 0 ? image.RawStride : width * 4;
            var pixels = new byte[width * height * 4];
            for (var row = 0; row < height; row++)
            {
                // Each row is copied on its own so that any padding past width * 4 bytes in the
                // source stride is dropped from the packed array.
                Marshal.Copy(data + row * stride, pixels, row * width * 4, width * 4);
            }

            var directory = Path.GetDirectoryName(parameters.ExportFilePath);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }

            // The engine image is disposed as soon as the write returns.
            using (var miplImage = new MiplImage(new MiplImageData(width, height, pixels)))
            {
                return MiplImageReader.WriteImageToFile(miplImage, ExportManager.GetMiplExportParameters(parameters));
            }
        }
    }
}
