namespace Common.ImageProcessing.Primitives;

/// <summary>
/// A colour as normalized RGB floats, 0 to 1.
/// </summary>
public readonly record struct PixelRGBFloat(float R, float G, float B);
