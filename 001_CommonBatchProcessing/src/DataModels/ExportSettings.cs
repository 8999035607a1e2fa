using Common.Infrastructure.DataModels.Export.Enums;

namespace Common.BatchProcessing.DataModels
{
    /// <summary>
    /// The file each image is written to: its format and, where the format has them, quality,
    /// colour depth and compression.
    /// </summary>
    public class ExportSettings
    {
        public FileFormats FileFormat { get; set; }

        public ColorSpaces ColorSpace { get; set; }

        public ColorDepths ColorDepth { get; set; } = ColorDepths.Bits8;

        public CompressionTypes CompressionType { get; set; }

        /// <summary>
        /// JPEG quality, from 1 to 100.
        /// </summary>
        public double Quality { get; set; } = 90;
    }
}
