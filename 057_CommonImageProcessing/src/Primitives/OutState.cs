namespace Common.ImageProcessing.Primitives;

/// <summary>
/// State restored by a generative processor, raised by StateRestored.
/// </summary>
public class OutState
{
}
