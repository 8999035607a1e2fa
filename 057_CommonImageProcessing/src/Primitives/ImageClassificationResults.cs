namespace Common.ImageProcessing.Primitives;

/// <summary>
/// Image classification found by the composer, raised by ImageClassificationChanged.
/// </summary>
public readonly struct ImageClassificationResults
{
}
