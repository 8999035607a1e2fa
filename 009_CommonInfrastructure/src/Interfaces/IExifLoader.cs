using MiplWrapper;

namespace Common.Infrastructure.Interfaces
{
    /// <summary>
    /// Reads an image file's metadata (size, camera and shot attributes).
    /// </summary>
    public interface IExifLoader
    {
        /// <summary>
        /// The file's metadata, all of it or the short set read on import; null when it cannot be
        /// read.
        /// </summary>
        ExifDataWrapper ReadMetadata(string path, bool isFull);

        BatchExifData ReadBatchExif(string path);

        /// <summary>
        /// The image's width and height in pixels; empty when the file cannot be read.
        /// </summary>
        System.Drawing.Size GetImageSize(string path);
    }
}
