namespace Common.ImageProcessing.Primitives;

/// <summary>
/// Whole-pixel point in image space; compared by value.
/// </summary>
public readonly record struct IntPoint(int X, int Y);
