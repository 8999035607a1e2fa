namespace Common.ImageProcessing.Primitives;

/// <summary>
/// Point with fractional coordinates, as brush strokes and gradients take it.
/// </summary>
public readonly record struct Offset(double X, double Y);
