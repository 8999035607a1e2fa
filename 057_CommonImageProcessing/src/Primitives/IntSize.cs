namespace Common.ImageProcessing.Primitives;

/// <summary>
/// Whole-pixel size of an image, layer or render; compared by value.
/// </summary>
public readonly record struct IntSize(int Width, int Height);
