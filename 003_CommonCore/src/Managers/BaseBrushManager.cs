using Common.Core.Interfaces.Brush;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;

namespace Common.Core.Managers
{
    /// <summary>
    /// Starts and ends drawing into the current mask of the current image's composer.
    /// </summary>
    public class BaseBrushManager : IBrushManager
    {
        private readonly IImageComposerStorage _imageComposerStorage;

        public BaseBrushManager(IImageComposerStorage imageComposerStorage)
        {
            _imageComposerStorage = imageComposerStorage;
        }

        public void BeginBrush()
        {
            _imageComposerStorage.CurrentImageComposer?.StartStroke();
        }

        public void FinishBrush(NavigationToViewEnum destinationMode)
        {
            var composer = _imageComposerStorage.CurrentImageComposer;
            if (composer != null && composer.IsDrawingActive)
            {
                composer.FinishStroke();
            }
        }
    }
}
