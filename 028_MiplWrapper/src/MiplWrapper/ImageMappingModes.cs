namespace MiplWrapper
{
    /// <summary>
    /// How an image layer's picture is placed on the canvas.
    /// </summary>
    public enum ImageMappingModes
    {
        NoMappingMode,
        FillImage,
        Stretch
    }
}
