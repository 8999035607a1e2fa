namespace Common.Infrastructure.DataModels.Export.Enums
{
    /// <summary>
    /// The file formats an image is exported in. The export dialog names the first three
    /// otherwise.
    /// </summary>
    public enum FileFormats
    {
        JPEG,
        PNG,
        TIFF,
        JPS,
        Gif,
        Jpeg2000,
        Psd,
        Pdf,
        Dng,
        HEIC,
        DNG = Dng,
        Jpg = JPEG,
        Jpeg = JPEG,
        Png = PNG,
        Tiff = TIFF
    }
}
