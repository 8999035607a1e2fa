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

    /// <summary>
    /// The luminance range the mask selects and the falloffs around it, from 0 to 1.
    /// </summary>
    public double LowerFalloff { get; init; }

    public double LuminanceStart { get; init; }

    public double LuminanceEnd { get; init; }

    public double UpperFalloff { get; init; }

    public LuminositySettings(double lowerFalloff, double luminanceStart, double luminanceEnd, double upperFalloff)
    {
        IsValid = true;
        LowerFalloff = lowerFalloff;
        LuminanceStart = luminanceStart;
        LuminanceEnd = luminanceEnd;
        UpperFalloff = upperFalloff;
    }
}
