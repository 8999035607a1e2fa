using System.IO;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.DataModels.Export.Enums;

namespace Common.Files.Export
{
    /// <summary>
    /// Where and how one image is exported: the file, its format and the size it is written at.
    /// </summary>
    public class ExportParameters
    {
        public string ExportFileDirectoryPath { get; set; }

        /// <summary> File name without extension. </summary>
        public string ExportFileName { get; set; }

        public FileFormats FileFormat { get; set; } = FileFormats.JPEG;

        /// <summary>
        /// The full path the image is written to; its extension follows the format unless a path
        /// with its own extension was set.
        /// </summary>
        public string ExportFilePath
        {
            get => Path.Combine(ExportFileDirectoryPath ?? string.Empty, (ExportFileName ?? string.Empty) + (_exportFileExtension ?? GetExtension(FileFormat)));
            set
            {
                ExportFileDirectoryPath = Path.GetDirectoryName(value);
                ExportFileName = Path.GetFileNameWithoutExtension(value);
                _exportFileExtension = string.IsNullOrEmpty(Path.GetExtension(value)) ? null : Path.GetExtension(value);
            }
        }

        private string _exportFileExtension;

        /// <summary> The image's rating, written into the file. </summary>
        public int Rating { get; set; }

        public Common.Infrastructure.Models.FlipRotate.FlipRotateInfo FlipRotateInfo { get; set; }

        /// <summary> Whether the render keeps the transparency: only when it is asked and the format holds it. </summary>
        public bool GetIsTransparencyForRenderExport()
        {
            return IsSaveTransparency && (FileFormat == FileFormats.PNG || FileFormat == FileFormats.TIFF || FileFormat == FileFormats.Psd);
        }

        /// <summary> Path of the image the export is made from. </summary>
        public string FilePathOriginalMiddle { get; set; }

        public double Quality { get; set; } = 90;

        public ColorDepths ColorDepth { get; set; } = ColorDepths.Bits8;

        public ColorSpaces ColorSpace { get; set; }

        public SharpenTypes SharpenType { get; set; }

        public bool IsSaveTransparency { get; set; }

        public CompressionTypes CompressionType { get; set; }

        public int Resolution { get; set; } = 300;

        public ResolutionUnits ResolutionUnit { get; set; }

        /// <summary> Length in pixels of the edge a long- or short-edge resize fits to. </summary>
        public int ResizeEdge { get; set; }

        public ResizeTypes ResizeType { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public bool IsPluginMode { get; set; }

        /// <summary> The signature drawn on the exported image. </summary>
        public SignatureSettings Signature { get; set; }

        /// <summary> Takes the file name without extension from the given path. </summary>
        public void SetFileName(string path)
        {
            ExportFileName = Path.GetFileNameWithoutExtension(path);
        }

        /// <summary>
        /// The saved parameters (or the defaults where none are saved) for an image of the given size.
        /// </summary>
        public static ExportParameters GetDefaultParameters(ExportParameters savedParameters, IntSize size)
        {
            var parameters = savedParameters?.Clone() ?? new ExportParameters();
            parameters.Width = size.Width;
            parameters.Height = size.Height;
            return parameters;
        }

        /// <summary>
        /// The parameters an export of the given kind starts from: the saved ones, or for a quick
        /// export the saved ones at the image's own size in its format (JPEG at 100 or 80 quality,
        /// TIFF of 16 or 8 bits).
        /// </summary>
        public static ExportParameters GetParameters(ExportParametersType type, ExportParameters savedParameters, IntSize size)
        {
            var parameters = GetDefaultParameters(savedParameters, size);
            if (type == ExportParametersType.JPEG100 || type == ExportParametersType.JPEG80)
            {
                parameters.FileFormat = FileFormats.JPEG;
                parameters.Quality = type == ExportParametersType.JPEG100 ? 100 : 80;
            }
            else if (type == ExportParametersType.TIFF16 || type == ExportParametersType.TIFF8)
            {
                parameters.FileFormat = FileFormats.TIFF;
                parameters.ColorDepth = type == ExportParametersType.TIFF16 ? ColorDepths.Bits16 : ColorDepths.Bits8;
            }
            if (type is ExportParametersType.JPEG100 or ExportParametersType.JPEG80 or ExportParametersType.TIFF16 or ExportParametersType.TIFF8)
            {
                parameters.ResizeType = ResizeTypes.ActualSize;
            }
            return parameters;
        }

        public ExportParameters Clone()
        {
            return (ExportParameters)MemberwiseClone();
        }

        /// <summary>
        /// The file extension of a format, with its dot.
        /// </summary>
        public static string GetExtension(FileFormats format)
        {
            switch (format)
            {
                case FileFormats.PNG:
                    return ".png";
                case FileFormats.TIFF:
                    return ".tif";
                case FileFormats.JPS:
                    return ".jps";
                case FileFormats.Gif:
                    return ".gif";
                case FileFormats.Jpeg2000:
                    return ".jp2";
                case FileFormats.Psd:
                    return ".psd";
                case FileFormats.Pdf:
                    return ".pdf";
                case FileFormats.Dng:
                    return ".dng";
                case FileFormats.HEIC:
                    return ".heic";
                default:
                    return ".jpg";
            }
        }
    }
}
