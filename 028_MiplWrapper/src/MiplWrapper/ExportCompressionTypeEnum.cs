namespace MiplWrapper
{
    /// <summary>
    /// Compression of an exported file.
    /// </summary>
    public enum ExportCompressionTypeEnum
    {
        None,
        RLE,
        LZV,
    }
}
