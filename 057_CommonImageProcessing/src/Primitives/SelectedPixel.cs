namespace Common.ImageProcessing.Primitives;

/// <summary>
/// The colour picked at a point of a layer for color selection.
/// </summary>
public readonly struct SelectedPixel
{
    public PixelRGBFloat Color { get; init; }

    /// <summary>
    /// False for an empty pick, such as a point off the layer.
    /// </summary>
    public bool IsValid { get; init; }
}
