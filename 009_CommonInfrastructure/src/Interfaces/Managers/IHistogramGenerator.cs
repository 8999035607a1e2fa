using Common.Infrastructure.Enums;
using Common.Infrastructure.Images;

namespace Common.Infrastructure.Interfaces.Managers
{
    /// <summary>
    /// Draws one kind of histogram of an image.
    /// </summary>
    public interface IHistogramGenerator
    {
        IImageControl CreateHistogram(HistogramEnum type);
    }
}
