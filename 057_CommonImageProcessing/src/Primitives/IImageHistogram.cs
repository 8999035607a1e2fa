namespace Common.ImageProcessing.Primitives;

/// <summary>
/// Histogram of the rendered image, raised by HistogramChanged.
/// </summary>
public interface IImageHistogram
{
}
