namespace Common.ImageProcessing.Primitives;

/// <summary>
/// Request built by a restoration processor for the restoration service.
/// </summary>
public class RestorationRequest
{
    /// <summary>
    /// The photo as the processor prepared it for the service.
    /// </summary>
    public byte[] Image { get; set; }
}
