/*
 * Plain mutable settings with no logic; the initialisers set the defaults of a new instance. Those
 * defaults are printer output in portrait, colour management off with sRGB and perceptual intent,
 * rotate-to-fill on, and quality 100.
 */
using System.Collections.Generic;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.DataModels.Print.Enums;

namespace Common.Files.Print
{
    /// <summary>
    /// The print dialog's choices: destination and paper, colour profile and the advanced options.
    /// They are kept in the common settings between prints.
    /// </summary>
    public class PrintParameters
    {
        public PrintDestinations Destination { get; set; } = PrintDestinations.Printer;

        /// <summary>
        /// Empty rather than null when no printer has been chosen.
        /// </summary>
        public string PrinterName { get; set; } = string.Empty;

        public int PaperSizeKind { get; set; }

        public PrinterCustomPaper CustomPaper { get; set; }

        public PrintOrientations Orientation { get; set; } = PrintOrientations.Portrait;

        public bool IsBorderless { get; set; }

        /// <summary>
        /// Opaque bytes carried as is, with no interpretation here.
        /// </summary>
        public byte[] DriverSettings { get; set; }

        public double JpegQuality { get; set; } = 100;

        /// <summary>
        /// Starts as an empty list, never null, so callers can search it without a check.
        /// </summary>
        public List<PrinterPaperSettings> PaperSettingsByPrinter { get; set; } = new List<PrinterPaperSettings>();

        public PrintColorProfileKinds ColorProfileKind { get; set; } = PrintColorProfileKinds.Off;

        public PrintWorkingSpaces WorkingSpace { get; set; } = PrintWorkingSpaces.sRGB;

        public string IccProfilePath { get; set; } = string.Empty;

        public PrintRenderingIntents RenderingIntent { get; set; } = PrintRenderingIntents.Perceptual;

        public bool IsSoftProofingEnabled { get; set; }

        public int MediaType { get; set; }

        /// <summary>
        /// Starts empty, like the per-printer list, so a lookup by profile finds nothing rather
        /// than failing.
        /// </summary>
        public List<PrintProfileMediaTypeSettings> MediaTypesByProfile { get; set; } = new List<PrintProfileMediaTypeSettings>();

        public bool IsZoomToFillEnabled { get; set; }

        public bool IsRotateToFillEnabled { get; set; } = true;

        public int ResolutionPpi { get; set; }

        public SharpenTypes Sharpening { get; set; } = SharpenTypes.None;

        public bool Is16BitOutputEnabled { get; set; }
    }
}
