using System;
using Common.Core.Interfaces;
using Common.Core.Managers;
using Common.Core.Models.History;
using Common.Infrastructure.Enums.FlipRotate;
using Common.Infrastructure.Models.FlipRotate;
using Common.Localizer.Helpers;

namespace Common.Core.Services
{
    /// <summary>
    /// Turns and mirrors a document's image as it is shown. The new orientation goes to the image storage, the
    /// render, the brush and the layers, and is recorded as a history step.
    /// </summary>
    public class FlipRotateImageService : IFlipRotateImageService
    {
        private readonly HistoryService _historyService;
        private readonly ILayersManager _layersManager;
        private readonly IRenderManager _renderManager;
        private readonly IBrushService _brushService;
        private readonly FlipRotateImageManager _flipRotateImageManager;

        public FlipRotateImageService(HistoryService historyService, ILayersManager layersManager,
            IRenderManager renderManager, IBrushService brushService, FlipRotateImageManager flipRotateImageManager)
        {
            _historyService = historyService ?? throw new ArgumentNullException(nameof(historyService));
            _layersManager = layersManager ?? throw new ArgumentNullException(nameof(layersManager));
            _renderManager = renderManager ?? throw new ArgumentNullException(nameof(renderManager));
            _brushService = brushService ?? throw new ArgumentNullException(nameof(brushService));
            _flipRotateImageManager = flipRotateImageManager ?? throw new ArgumentNullException(nameof(flipRotateImageManager));
        }

        public void RotateLeft(IImageDocument document)
        {
            Rotate(document, -1, "Rotate Left");
        }

        public void RotateRight(IImageDocument document)
        {
            Rotate(document, 1, "Rotate Right");
        }

        /// <summary>
        /// The flips come after the turn, so a flip of the image as shown is a flip of the orientation.
        /// </summary>
        public void FlipHorizontal(IImageDocument document)
        {
            var info = _flipRotateImageManager.FlipRotateInfo;
            SetFlipRotate(document, new FlipRotateInfo(info.Angle, info.FlipVertical, !info.FlipHorizontal), "Flip Horizontal");
        }

        public void FlipVertical(IImageDocument document)
        {
            var info = _flipRotateImageManager.FlipRotateInfo;
            SetFlipRotate(document, new FlipRotateInfo(info.Angle, !info.FlipVertical, info.FlipHorizontal), "Flip Vertical");
        }

        public void ResetFlipRotate(IImageDocument document)
        {
            SetFlipRotate(document, new FlipRotateInfo(), "Reset Flip and Rotate");
        }

        /// <summary>
        /// Turning the image as shown after a single flip turns its orientation the other way, since the turn comes
        /// before the flip.
        /// </summary>
        private void Rotate(IImageDocument document, int quarterTurns, string historyStep)
        {
            var info = _flipRotateImageManager.FlipRotateInfo;
            if (info.FlipHorizontal != info.FlipVertical)
            {
                quarterTurns = -quarterTurns;
            }

            var angle = (RotationAngle)(((int)info.Angle + quarterTurns + 4) % 4);
            SetFlipRotate(document, new FlipRotateInfo(angle, info.FlipVertical, info.FlipHorizontal), historyStep);
        }

        /// <summary>
        /// An orientation the image already has changes nothing and records no step.
        /// </summary>
        private void SetFlipRotate(IImageDocument document, FlipRotateInfo flipRotateInfo, string historyStep)
        {
            var imageOrientation = flipRotateInfo.GetImageOrientation();
            if (imageOrientation == _flipRotateImageManager.FlipRotateInfo.GetImageOrientation())
            {
                return;
            }

            _flipRotateImageManager.SetFlipRotateInfo(imageOrientation);
            var info = _flipRotateImageManager.FlipRotateInfo;
            _renderManager.SetImageOrientation(info);
            _brushService.SetImageOrientation(info);
            _layersManager.SetImageOrientation(document, info, true);
            _flipRotateImageManager.RaiseFlipRotateChanged();
            _historyService.AddStep(historyStep.Translate(), document.CancellationToken);
        }
    }
}
