namespace Common.ImageProcessing.Primitives;

/// <summary>
/// Whole-pixel size of an image, layer or render; compared by value.
/// </summary>
public readonly record struct IntSize(int Width, int Height)
{
    public bool IsEmpty => Width == 0 && Height == 0;

    /// <summary>
    /// The image's information gives its sizes as System.Drawing sizes.
    /// </summary>
    public static implicit operator IntSize(System.Drawing.Size size) => new IntSize(size.Width, size.Height);

    public static implicit operator System.Drawing.Size(IntSize size) => new System.Drawing.Size(size.Width, size.Height);

    public static IntSize Empty => default;
}
