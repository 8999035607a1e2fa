namespace Common.ImageProcessing.Primitives;

/// <summary>
/// Luminosity range of a luminosity mask; CalculateLuminosityBrackets makes one for AppendLuminosity.
/// </summary>
public readonly struct LuminositySettings
{
    /// <summary>
    /// False for empty settings (no range calculated), so a failed calculation can be told apart.
    /// </summary>
    public bool IsValid { get; init; }
}
