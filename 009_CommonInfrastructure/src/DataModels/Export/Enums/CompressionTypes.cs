namespace Common.Infrastructure.DataModels.Export.Enums
{
    /// <summary>
    /// Compression of an exported TIFF, as the engine writes it.
    /// </summary>
    public enum CompressionTypes
    {
        None,
        RLE,
        LZV
    }
}
