/*
 * An immutable record of one printer's paper choices, set once through the constructor;
 * PrintParameters keeps a list of these, one per printer, in PaperSettingsByPrinter.
 */
using Common.Infrastructure.DataModels.Print.Enums;

namespace Common.Files.Print
{
    /// <summary>
    /// The paper choices remembered for one printer.
    /// </summary>
    public class PrinterPaperSettings
    {
        public string PrinterName { get; }

        public int PaperSizeKind { get; }

        public PrintOrientations Orientation { get; }

        public bool IsBorderless { get; }

        public PrinterCustomPaper CustomPaper { get; }

        /// <summary>
        /// The array reference is stored, not copied, so later changes to the caller's array show
        /// here.
        /// </summary>
        public byte[] DriverSettings { get; }

        public PrinterPaperSettings(string printerName, int paperSizeKind, PrintOrientations orientation, bool isBorderless, PrinterCustomPaper customPaper, byte[] driverSettings)
        {
            PrinterName = printerName;
            PaperSizeKind = paperSizeKind;
            Orientation = orientation;
            IsBorderless = isBorderless;
            CustomPaper = customPaper;
            DriverSettings = driverSettings;
        }
    }
}
