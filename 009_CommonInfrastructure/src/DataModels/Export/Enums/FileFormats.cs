namespace Common.Infrastructure.DataModels.Export.Enums
{
    /// <summary>
    /// The file formats an image is exported in.
    /// </summary>
    public enum FileFormats
    {
        JPEG,
        PNG,
        TIFF,
        JPS,
        Gif
    }
}
