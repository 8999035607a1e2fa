using Common.Infrastructure.Interfaces;
using MiplWrapper;

namespace Common.Core.MiplModels
{
    /// <summary>
    /// Reads image metadata through the image engine's reader.
    /// </summary>
    public class ExifLoader : IExifLoader
    {
        /// <summary>
        /// The engine reads the whole set at once, so the short set is the same read.
        /// </summary>
        public ExifDataWrapper ReadMetadata(string path, bool isFull)
        {
            return CommonWrapper.ReadMetadata(path);
        }

        /// <summary>
        /// The exposure data that groups shots into brackets.
        /// </summary>
        public BatchExifData ReadBatchExif(string path)
        {
            return MiplImageReader.ReadBatchExif(path);
        }

        public System.Drawing.Size GetImageSize(string path)
        {
            var metadata = ReadMetadata(path, false);
            return metadata == null ? System.Drawing.Size.Empty : new System.Drawing.Size(metadata.Width, metadata.Height);
        }
    }
}
