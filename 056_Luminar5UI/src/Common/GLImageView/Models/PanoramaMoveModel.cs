using Common.Core.Extensions;

namespace Common.GLImageView.Models
{
    public class PanoramaMoveModel
    {
        private readonly Core.Interfaces.IPanoramaRenderManager _renderManager;

        public PanoramaMoveModel(Core.Interfaces.IPanoramaRenderManager renderManager)
        {
            _renderManager = renderManager;
        }

        public void ZoomScaleToPointChange(double scale, System.Windows.Point newPosition)
        {
            var newNativePoint = newPosition.ToDoublePoint().ToWindowsPoint();

            _renderManager.ImageState?.ZoomScaleToPointChange(scale, newNativePoint);
        }

        /// <summary>
        /// This overload takes an integer scale step and a grid delta instead of an absolute scale,
        /// and forwards the grid delta without conversion.
        /// </summary>
        public void ZoomScaleToPointChange(int scaleDelta, System.Windows.Point newPosition,
            System.Windows.Point gridDelta)
        {
            var newNativePoint = newPosition.ToDoublePoint().ToWindowsPoint();

            _renderManager.ImageState?.ZoomScaleToPointChange(scaleDelta, newNativePoint, gridDelta);
        }

        public void ZoomToPointWithZoomModeChange(Infrastructure.Enums.ZoomModeEnum zoomMode,
            System.Windows.Point newZoomPosition)
        {
            var newNativePoint = newZoomPosition.ToDoublePoint().ToWindowsPoint();
            
            _renderManager.ImageState?.ZoomToPointWithZoomModeChange(zoomMode, newNativePoint);
        }

        public void MoveImage(System.Windows.Vector offset, System.Windows.Point currentPosition)
        {
            var newNativePoint = currentPosition.ToDoublePoint().ToWindowsPoint();

            // The offset gets its own round-trip, ToOffset then ToVector, before it is forwarded
            // with the converted position.
            var newVectorPoint = offset.ToOffset().ToVector();

            _renderManager.ImageState?.MoveImage(newVectorPoint, newNativePoint);
        }

        public void ZoomModeChange(Infrastructure.Enums.ZoomModeEnum zoomMode)
        {
            _renderManager.ImageState?.ZoomModeChange(zoomMode);
        }

        public bool IsCanMoveImage()
        {
            // The null check comes first, so when there is no image state, movement is not
            // allowed.
            return _renderManager.ImageState is not null && _renderManager.ImageState.IsCanMoveImage();
        }
    }
}
