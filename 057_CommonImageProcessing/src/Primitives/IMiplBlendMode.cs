namespace Common.ImageProcessing.Primitives;

/// <summary>
/// Blend mode of a layer; the wrapper's blend mode values implement it.
/// </summary>
public interface IMiplBlendMode
{
}
