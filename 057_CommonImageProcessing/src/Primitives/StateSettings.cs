namespace Common.ImageProcessing.Primitives;

/// <summary>
/// Where an image's stored edit state is found; the composer loads from it and the state handlers convert it.
/// </summary>
public class StateSettings
{
}
