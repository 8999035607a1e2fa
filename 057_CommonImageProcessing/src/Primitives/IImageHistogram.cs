namespace Common.ImageProcessing.Primitives;

/// <summary>
/// Histogram of the rendered image, raised by HistogramChanged: for each channel, the number of
/// pixels at each value from 0 to 255.
/// </summary>
public interface IImageHistogram
{
    int[] Red { get; }

    int[] Green { get; }

    int[] Blue { get; }

    int[] Luminance { get; }
}
