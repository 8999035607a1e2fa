namespace Common.ImageProcessing.Primitives;

/// <summary>
/// An edit state produced by the composer or a state conversion; null when none was made.
/// </summary>
public class CreatedImageState
{
}
