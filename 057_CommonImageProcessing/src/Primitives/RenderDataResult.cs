namespace Common.ImageProcessing.Primitives;

/// <summary>
/// One rendered frame of a panorama, raised by its image data events.
/// </summary>
public class RenderDataResult
{
}
