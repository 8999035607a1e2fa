namespace Common.ImageProcessing.Primitives;

/// <summary>
/// General information about a layer's image, as GetMetadata reports it.
/// </summary>
public readonly struct ImgMetadata
{
    public float ISO { get; init; }
}
