namespace Common.ImageProcessing.Primitives;

/// <summary>
/// Whole-pixel point in image space; compared by value. Its sides can be set, as on System.Drawing.Point.
/// </summary>
public record struct IntPoint(int X, int Y)
{
    /// <summary>
    /// The image view gives its pixels as System.Drawing points.
    /// </summary>
    public static implicit operator IntPoint(System.Drawing.Point point) => new IntPoint(point.X, point.Y);

    public static implicit operator System.Drawing.Point(IntPoint point) => new System.Drawing.Point(point.X, point.Y);
}
