namespace Common.ImageProcessing.Primitives;

/// <summary>
/// Rendered frame of a generative processor, raised by its data events.
/// </summary>
public class GenerativeData
{
}
