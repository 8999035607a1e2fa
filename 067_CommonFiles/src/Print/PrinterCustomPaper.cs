namespace Common.Files.Print
{
    /// <summary>
    /// A paper size set in the printer driver's own dialog, in tenths of a millimetre, with the
    /// driver's paper kind.
    /// </summary>
    public class PrinterCustomPaper
    {
        public int DriverPaperKind { get; set; }

        public int Width { get; set; }

        public int Length { get; set; }

        public bool HasSize => Width > 0 && Length > 0;
    }
}
