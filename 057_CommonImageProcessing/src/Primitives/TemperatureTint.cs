namespace Common.ImageProcessing.Primitives;

/// <summary>
/// White balance picked at a point of a layer: the temperature (in the engine's units) and the
/// tint that make it neutral. The default value is not valid (no point was picked).
/// </summary>
public readonly struct TemperatureTint
{
    public TemperatureTint(double temperature, double tint)
    {
        Temperature = temperature;
        Tint = tint;
        IsValid = true;
    }

    public double Temperature { get; }

    public double Tint { get; }

    public bool IsValid { get; }
}
