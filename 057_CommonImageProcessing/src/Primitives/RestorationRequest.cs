namespace Common.ImageProcessing.Primitives;

/// <summary>
/// Request built by a restoration processor for the restoration service.
/// </summary>
public class RestorationRequest
{
}
