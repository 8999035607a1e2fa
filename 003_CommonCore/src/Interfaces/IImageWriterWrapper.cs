using Common.Files.Export;
using Common.ImageProcessing.Primitives;

namespace Common.Core.Interfaces
{
    /// <summary>
    /// Writes a rendered image to the file the export parameters name, in their format.
    /// </summary>
    public interface IImageWriterWrapper
    {
        /// <summary>
        /// False when the image could not be written.
        /// </summary>
        bool WriteImage(ICommonImageInfo image, ExportParameters parameters);
    }
}
