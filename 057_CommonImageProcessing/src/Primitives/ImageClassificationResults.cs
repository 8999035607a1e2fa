using System.Collections.Generic;

namespace Common.ImageProcessing.Primitives;

/// <summary>
/// Image classification found by the composer, raised by ImageClassificationChanged.
/// </summary>
public readonly struct ImageClassificationResults
{
    public ImageClassificationResults(IReadOnlyDictionary<string, float> imageClassification)
    {
        ImageClassification = imageClassification;
    }

    /// <summary>
    /// Each class found (a tag such as "sky") with its weight; null before the engine classified
    /// the image.
    /// </summary>
    public IReadOnlyDictionary<string, float> ImageClassification { get; }
}
