namespace MiplWrapper
{
    /// <summary>
    /// File type an image is exported as; TIF and TIFF both export as TIF.
    /// </summary>
    public enum ExportFileTypeEnum
    {
        JPG,
        JPEG,
        PNG,
        TIF,
        TIFF,
        PSD,
        JP2,
        GIF,
        PDF,
        DNG,
    }
}
