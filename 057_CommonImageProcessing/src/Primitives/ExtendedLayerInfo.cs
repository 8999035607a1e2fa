using Common.ImageProcessing.Base;

namespace Common.ImageProcessing.Primitives;

/// <summary>
/// A layer of the composition as GetLayersInfo lists it.
/// </summary>
public class ExtendedLayerInfo
{
    public ILayer Layer { get; init; }

    public string ImagePath { get; init; }

    public bool IsEnable { get; init; }

    public bool HasMask { get; init; }

    public bool IsBaseLayer { get; init; }
}
