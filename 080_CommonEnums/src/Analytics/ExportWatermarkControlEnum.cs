namespace Common.Enums.Analytics
{
    /// <summary>
    /// The slider of the export's signature (watermark) section whose value was set.
    /// </summary>
    public enum ExportWatermarkControlEnum
    {
        Opacity,
        Size,
        Shadow,
        InsetH,
        InsetV
    }
}
