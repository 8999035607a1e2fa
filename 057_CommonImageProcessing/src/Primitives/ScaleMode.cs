namespace Common.ImageProcessing.Primitives;

/// <summary>
/// Numbers follow declaration order; inserting a member shifts the ones after it.
/// </summary>
public enum ScaleMode
{
    ScaleToFill,
    AspectFit,
    AspectFill,
    Top,
    TopLeft,
    TopRight,
    Left,
    Center,
    Right,
    Bottom,
    BottomLeft,
    BottomRight,
    // The names the layers' scale buttons and the overlays use.
    Fit = AspectFit,
    Fill = AspectFill,
    Stretch = ScaleToFill,
    Preserve = Center,
}
