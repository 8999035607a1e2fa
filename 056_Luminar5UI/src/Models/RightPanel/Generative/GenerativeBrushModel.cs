/*
 * Converts pointer positions from the view into image coordinates through the render manager's
 * image state and collects them into a stroke. It forwards start, move and stop events to the
 * callbacks that LoadModel takes from the control settings. RaiseStartDraw opens a stroke, and
 * RaiseDrawing adds points only while one is open. RaiseStopDraw passes the finished stroke, or an
 * empty array when none is open, to the stop callback and then clears it. The last point of each
 * stroke is kept in _lastPoint, and LoadModel and UnloadModel reset it to empty.
 */
using Common.Core;
using Common.Core.Interfaces;
using Common.Core.Interfaces.ImageView;
using Common.Core.Models.Zoom.Points;
using Common.Infrastructure.Extensions;
using Common.MVVM.Helper;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Luminar5.UI.Models.RightPanel.Generative;

public class GenerativeBrushModel {
    private readonly IGenerativeRenderManager _renderManager;
    private System.Action<ImagePoint>? _startDraw;
    private System.Action<ImagePoint>? _drawing;
    private System.Action<IReadOnlyCollection<ImagePoint>>? _stopDraw;
    private ImagePoint _lastPoint;
    private LinkedList<ImagePoint>? _currentStroke;
    /// <summary>
    /// A stroke is open exactly while this list exists: RaiseStartDraw creates it, and
    /// RaiseStopDraw and CancelDraw set it back to null.
    /// </summary>
    private bool IsDrawStarted => _currentStroke != null;

    /// <summary>
    /// A single empty array is reused whenever no stroke is open, so StopDraw never receives null.
    /// </summary>
    private readonly IReadOnlyCollection<ImagePoint> _emptyStroke = Enumerable.Empty<ImagePoint>().ToArray();

    public GenerativeBrushModel(IGenerativeRenderManager renderManager) {
        _renderManager = renderManager;
    }

    public void RaiseStartDraw(Point point) {
        var newImagePoint = ConvertPoint(point);
        // The start callbacks run before the list is created, so the first point is added to the
        // stroke only after they return.
        StartDraw(newImagePoint);
        _currentStroke = new LinkedList<ImagePoint>();
        _currentStroke.AddLast(newImagePoint);
    }

    public void LoadModel(IControlSettings controlSettings) {
        // The control settings' stroke callbacks take points (their ImagePoint converts) and no stroke.
        var startDraw = controlSettings.StartDraw;
        var drawing = controlSettings.Drawing;
        var stopDraw = controlSettings.StopDraw;
        _startDraw = startDraw == null ? null : point => startDraw(point);
        _drawing = drawing == null ? null : point => drawing(point);
        _stopDraw = stopDraw == null ? null : _ => stopDraw();

        _lastPoint = ImagePoint.Empty;
    }

    public void UnloadModel() {
        _startDraw = null;
        _drawing = null;
        _stopDraw = null;

        _lastPoint = ImagePoint.Empty;
    }

    public void RaiseDrawing(Point point) {
        if (IsDrawStarted) {
            var newImagePoint = ConvertPoint(point);
            Drawing(newImagePoint);
            _currentStroke!.AddLast(newImagePoint);
        }
    }

    public void RaiseStopDraw() {
        // A stop without an open stroke, such as one reached through CancelDraw, reports the empty
        // array, and StopDraw then sets _lastPoint to ImagePoint.Empty.
        var currentStroke = _currentStroke as IReadOnlyCollection<ImagePoint> ?? _emptyStroke;
        StopDraw(currentStroke);
        _currentStroke = null;
    }

    private ImagePoint ConvertPoint(Point point) {
        return _renderManager.ImageState.GetImagePoint(point);
    }

    /// <summary>
    /// The stroke is cleared first, so the stop callback still fires but with an empty stroke, and
    /// the recorded last point becomes empty.
    /// </summary>
    public void CancelDraw() {
        _currentStroke = null;
        RaiseStopDraw();
    }

    private void StartDraw(ImagePoint point) {
        _startDraw?.Invoke(point);

        // When Shift is held and an earlier stroke left a last point, the drawing callback
        // receives the start point twice. Otherwise it receives the start point once.
        if (InputCaptureHelper.IsShiftKeyPressed() && !_lastPoint.IsEmpty) {
            Drawing(point);
        }

        Drawing(point);
    }

    private void Drawing(ImagePoint point) {
         _drawing?.Invoke(point);
    }

    private void StopDraw(IReadOnlyCollection<ImagePoint> points) {
        // DefaultIfEmpty makes an empty stroke yield ImagePoint.Empty, so Last() has an element to
        // return.
        _lastPoint = points.OrEmptyIfNull().DefaultIfEmpty(ImagePoint.Empty).Last();
        _stopDraw?.Invoke(points);
    }
}
