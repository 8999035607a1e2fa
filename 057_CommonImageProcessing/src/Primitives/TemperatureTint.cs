namespace Common.ImageProcessing.Primitives;

/// <summary>
/// White balance picked at a point of a layer.
/// </summary>
public readonly struct TemperatureTint
{
}
