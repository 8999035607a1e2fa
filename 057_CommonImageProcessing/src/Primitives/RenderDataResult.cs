namespace Common.ImageProcessing.Primitives;

/// <summary>
/// One rendered frame of a panorama, raised by its image data events.
/// </summary>
public class RenderDataResult
{
    public ICommonImageInfo Image { get; init; }

    public WrapRenderResultStatusEnum Status { get; init; }
}
