namespace Common.Infrastructure.Enums.Cursors
{
    /// <summary>
    /// Where a tool cursor's hotspot sits in its image.
    /// </summary>
    public enum HotspotType
    {
        MiddleCenter,
        BottomLeft,
        CenterBottom,
        CenterTop,
        PixelBorder,
        Disabled
    }
}
