using Common.Files.Export;
using Common.Infrastructure.ImageProcessing.Composer;

namespace Luminar.UI.Interfaces
{
    /// <summary>
    /// Puts the export's signature on a composer's image as its watermark, or takes it off.
    /// </summary>
    public interface IWatermarkService
    {
        void Apply(IImageComposer composer, SignatureSettings settings);

        void UpdateSettings(IImageComposer composer, SignatureSettings settings);

        void Hide(IImageComposer composer);
    }
}
