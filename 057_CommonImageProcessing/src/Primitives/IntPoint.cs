namespace Common.ImageProcessing.Primitives;

/// <summary>
/// Whole-pixel point in image space; compared by value.
/// </summary>
public readonly record struct IntPoint(int X, int Y)
{
    /// <summary>
    /// The image view gives its pixels as System.Drawing points.
    /// </summary>
    public static implicit operator IntPoint(System.Drawing.Point point) => new IntPoint(point.X, point.Y);
}
