using System.Threading.Tasks;
using Common.ImageProcessing.Primitives;

namespace Common.Infrastructure.ImageProcessing
{
    /// <summary>
    /// Renders how a preset would look on the open image, for the presets' thumbnails.
    /// </summary>
    public interface IPresetPreviewGenerator
    {
        string ImageGuid { get; }

        string ImageId { get; }

        Task DisposeComposerAsync();

        void GenerationStarted();

        void GenerationFinished();

        /// <summary>
        /// The preview, its longer side no more than maxPresetPreviewSide; null when it cannot be
        /// made.
        /// </summary>
        ICommonImageInfo GeneratePreview(PresetSettings presetSettings, int maxPresetPreviewSide);
    }
}
