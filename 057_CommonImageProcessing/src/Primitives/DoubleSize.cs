namespace Common.ImageProcessing.Primitives;

/// <summary>
/// Size with fractional sides, such as an aspect ratio; compared by value.
/// </summary>
public readonly record struct DoubleSize(double Width, double Height);
