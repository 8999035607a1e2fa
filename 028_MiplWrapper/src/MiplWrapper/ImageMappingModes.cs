namespace MiplWrapper
{
    /// <summary>
    /// How an image layer's picture is placed on the canvas.
    /// </summary>
    public enum ImageMappingModes
    {
        NoMappingMode,
        FillImage,
        Stretch,

        /// <summary>
        /// The same modes as the layers panel's mapping menus name them.
        /// </summary>
        Fill = FillImage,
        ScaleToFit = Stretch,
        Fit = NoMappingMode
    }
}
