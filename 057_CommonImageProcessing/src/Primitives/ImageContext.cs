namespace Common.ImageProcessing.Primitives;

/// <summary>
/// The visible part of an image and the size it is rendered at; set on composers, panoramas and generative processors.
/// </summary>
public readonly struct ImageContext
{
    public ImageContext(IntSize size, IntRect roi)
    {
        Size = size;
        ROI = roi;
    }

    /// <summary>
    /// The size the visible region is rendered at.
    /// </summary>
    public IntSize Size { get; }

    /// <summary>
    /// The visible region of the image.
    /// </summary>
    public IntRect ROI { get; }
}
