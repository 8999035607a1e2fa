namespace Common.ImageProcessing.Primitives;

/// <summary>
/// A layer of the composition as GetLayersInfo lists it.
/// </summary>
public class ExtendedLayerInfo
{
}
