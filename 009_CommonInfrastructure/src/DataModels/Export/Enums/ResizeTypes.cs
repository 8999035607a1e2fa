namespace Common.Infrastructure.DataModels.Export.Enums
{
    /// <summary>
    /// How an exported image is resized: not at all, by one edge, or to a width and height.
    /// </summary>
    public enum ResizeTypes
    {
        ActualSize,
        LongEdge,
        ShortEdge,
        Dimensions,
        Original = ActualSize,
        Actual = ActualSize,
        Long = LongEdge,
        Short = ShortEdge,
        EdgeLength = ShortEdge,
        LongSide = LongEdge,
        ExactDimensions = Dimensions
    }
}
