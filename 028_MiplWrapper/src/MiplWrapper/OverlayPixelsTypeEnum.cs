namespace MiplWrapper
{
    /// <summary>
    /// Which pixels the engine marks over the image while an effect is previewed.
    /// </summary>
    public enum OverlayPixelsTypeEnum
    {
        None,
        SelectedPixels,
        Empty,
        WhitePixels,
        OverlayPixelsOriginal,
        Normal = None
    }
}
