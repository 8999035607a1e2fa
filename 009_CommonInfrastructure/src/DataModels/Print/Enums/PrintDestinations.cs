namespace Common.Infrastructure.DataModels.Print.Enums
{
    /// <summary>
    /// Where a print goes: a printer, or a PDF or JPEG file.
    /// </summary>
    public enum PrintDestinations
    {
        Printer,
        PdfFile,
        JpegFile,
        // The names the print dialog's files use.
        File_Pdf = PdfFile,
        FilePdf = PdfFile,
        File_Jpeg = JpegFile
    }
}
