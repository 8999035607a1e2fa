using Common.Infrastructure.Interfaces.Cursors;
namespace Luminar5.UI.ViewModels.RightPanel.Library.Panorama;

/// <summary>
/// Picks the cursor shown over the panorama canvas from the current zoom and shift state, falling
/// back to the mode cursor set by the active tool.
/// </summary>
public class PanoramaCursorProvider : ICursorProvider
{
    private readonly PanoramaZoomImageViewModel _panoramaZoomImageViewModel;
    private readonly PanoramaShiftViewModel _panoramaShiftViewModel;
    private readonly IDynamicCursor _moveCursor;
    private readonly PanoramaRotateCursor _rotateCursor;
    private readonly IDynamicCursor _arrowCursor;
    private readonly IDynamicCursor _zoomCursor;
    private IDynamicCursor _currentModeCursor;

    public PanoramaCursorProvider(PanoramaZoomImageViewModel panoramaZoomImageViewModel,
        PanoramaShiftViewModel panoramaShiftViewModel)
    {
        _panoramaZoomImageViewModel = panoramaZoomImageViewModel;
        _panoramaShiftViewModel = panoramaShiftViewModel;

        _moveCursor = new MoveDynamicCursor();
        _arrowCursor = new ArrowCursor();
        _zoomCursor = new ZoomCursor();
        _rotateCursor = new PanoramaRotateCursor();
    }

    public void SetCurrentModeCursor(IDynamicCursor cursor)
    {
        _currentModeCursor = cursor;
    }

    /// <summary>
    /// Order matters: move wins over rotate, and rotate wins over shift. If both IsCanMove and a
    /// rotate area are active, the move cursor is shown.
    /// </summary>
    public IDynamicCursor GetCurrentCursor()
    {
        if (CanMoveImage())
        {
            return _moveCursor;
        }

        if (CanRotateImage())
        {
            // The rotate cursor is shared, so it is re-aimed at the current rotate area on every
            // query before being returned.
            _rotateCursor.SetCurrentCursor(_panoramaShiftViewModel.RotateArea);
            return _rotateCursor;
        }

        if (CanShiftImage())
        {
            return _arrowCursor;
        }

        // Until SetCurrentModeCursor is called, or after it is passed null, the zoom cursor is the
        // default.
        return _currentModeCursor ?? _zoomCursor;
    }

    private bool CanMoveImage()
    {
        return _panoramaZoomImageViewModel.IsCanMove;
    }

    private bool CanShiftImage()
    {
        return _panoramaZoomImageViewModel.IsCanShift;
    }

    private bool CanRotateImage()
    {
        return _panoramaShiftViewModel.IsRotateArea();
    }
}
