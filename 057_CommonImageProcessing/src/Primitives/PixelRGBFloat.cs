namespace Common.ImageProcessing.Primitives;

/// <summary>
/// A colour as normalized RGB floats.
/// </summary>
public readonly struct PixelRGBFloat
{
}
