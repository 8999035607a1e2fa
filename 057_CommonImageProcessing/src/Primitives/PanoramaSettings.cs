namespace Common.ImageProcessing.Primitives;

/// <summary>
/// Lens corrections a panorama is stitched with.
/// </summary>
public class PanoramaSettings
{
}
