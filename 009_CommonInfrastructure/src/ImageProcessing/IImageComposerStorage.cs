using Common.Infrastructure.ImageProcessing.Composer;

namespace Common.Infrastructure.ImageProcessing
{
    /// <summary>
    /// Holds the image composer of the image being edited; null while no image is open.
    /// </summary>
    public interface IImageComposerStorage
    {
        IImageComposer CurrentImageComposer { get; }
    }
}
