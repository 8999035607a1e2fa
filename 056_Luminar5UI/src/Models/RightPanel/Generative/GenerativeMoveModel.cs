/*
 * Forwards zoom, pan and zoom-mode requests from the view to the render manager's current image
 * state. Each position is converted to a double point and back to a Windows point before it is
 * passed on. Each call does nothing while ImageState is null, and IsCanMoveImage then reports
 * false.
 */
using Common.Core;
using Common.Core.Extensions;
using Common.Core.Interfaces;
using Common.Infrastructure.Enums;
using System.Windows;
using ICommonRenderManager = Common.Core.Interfaces.ICommonRenderManager;

namespace Luminar5.UI.Models.RightPanel.Generative;

public class GenerativeMoveModel {
    private readonly IGenerativeRenderManager _renderManager;

    public GenerativeMoveModel(IGenerativeRenderManager renderManager) {
        _renderManager = renderManager;
    }

    public void ZoomScaleToPointChange(double scale, Point newPosition) {
        var zoomPoint = newPosition.ToDoublePoint().ToWindowsPoint();
        // The overload that takes an absolute scale passes a zero point as the grid delta.
        _renderManager.ImageState?.ZoomScaleToPointChange(scale, zoomPoint, new Point());
    }

    public void ZoomScaleToPointChange(int scaleDelta, Point newPosition, Point gridDelta) {
        var zoomPoint = newPosition.ToDoublePoint().ToWindowsPoint();
        // The overload that takes an integer scale step passes the caller's grid delta through
        // unchanged.
        _renderManager.ImageState?.ZoomScaleToPointChange(scaleDelta, zoomPoint, gridDelta);
    }

    public void ZoomToPointWithZoomModeChange(ZoomModeEnum zoomMode, Point newZoomPosition) {
        var zoomPoint = newZoomPosition.ToDoublePoint().ToWindowsPoint();
        _renderManager.ImageState?.ZoomToPointWithZoomModeChange(zoomMode, zoomPoint, new Point());
    }

    public void MoveImage(Vector offset, Point currentPosition) {
        var zoomPoint = currentPosition.ToDoublePoint().ToWindowsPoint();
        // The offset goes through the same round trip as the points: it is turned into an offset
        // and back into a vector.
        _renderManager.ImageState?.MoveImage(offset.ToOffset().ToVector(), zoomPoint);
    }

    public void ZoomModeChange(ZoomModeEnum zoomMode) {
        _renderManager.ImageState?.ZoomModeChange(zoomMode);
    }

    /// <summary>
    /// With no image state loaded there is nothing to move, so the answer is false.
    /// </summary>
    public bool IsCanMoveImage() {
        if (_renderManager.ImageState == null) {
            return false;
        }

        return _renderManager.ImageState.IsCanMoveImage();
    }
}
