namespace Common.ImageProcessing.Primitives;

/// <summary>
/// Whole-pixel rectangle, top-left origin; compared by value.
/// </summary>
public readonly record struct IntRect(int X, int Y, int Width, int Height)
{
    public static implicit operator System.Drawing.Rectangle(IntRect rect) => new System.Drawing.Rectangle(rect.X, rect.Y, rect.Width, rect.Height);
}
