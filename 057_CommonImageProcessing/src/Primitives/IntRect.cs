namespace Common.ImageProcessing.Primitives;

/// <summary>
/// Whole-pixel rectangle, top-left origin; compared by value.
/// </summary>
public readonly record struct IntRect(int X, int Y, int Width, int Height);
