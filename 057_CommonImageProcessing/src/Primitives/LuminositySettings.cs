namespace Common.ImageProcessing.Primitives;

/// <summary>
/// Luminosity range of a luminosity mask; CalculateLuminosityBrackets makes one for AppendLuminosity.
/// </summary>
public readonly struct LuminositySettings
{
}
