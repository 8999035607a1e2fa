namespace Common.ImageProcessing.Primitives;

/// <summary>
/// The visible part of an image and the size it is rendered at; set on composers, panoramas and generative processors.
/// </summary>
public readonly struct ImageContext
{
}
