/*
 * Value rectangle in whole pixels, built from coordinates, a location or a size. It converts
 * implicitly to and from System.Drawing.Rectangle without loss.
 */
namespace Common.ImageProcessing.Primitives;

/// <summary>
/// Whole-pixel rectangle, top-left origin; compared by value.
/// </summary>
public readonly record struct IntRect(int X, int Y, int Width, int Height)
{
    public IntRect(int x, int y, IntSize size) : this(x, y, size.Width, size.Height) { }

    public IntRect(IntPoint location, IntSize size) : this(location.X, location.Y, size.Width, size.Height) { }

    /// <summary>
    /// All four fields must be zero, so (5, 5, 0, 0) is not empty even though it has no area.
    /// </summary>
    public bool IsEmpty => this == Empty;

    public static IntRect Empty => default;

    public IntSize Size => new IntSize(Width, Height);

    public static implicit operator IntRect(System.Drawing.Rectangle rect) => new IntRect(rect.X, rect.Y, rect.Width, rect.Height);

    public static implicit operator System.Drawing.Rectangle(IntRect rect) => new System.Drawing.Rectangle(rect.X, rect.Y, rect.Width, rect.Height);
}
