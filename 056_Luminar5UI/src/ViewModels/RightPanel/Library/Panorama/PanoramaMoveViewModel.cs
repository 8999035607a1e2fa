/*
 * Turns mouse, wheel and touch input on the panorama view into pan and zoom calls on a
 * PanoramaMoveModel built over the render manager. A drag starts in StartMove, which records the
 * pointer and captures the mouse. It continues in Move, which sends the delta since the last
 * position, and ends in StopMove, which releases capture. _mousePosition is the shared anchor that
 * each step updates. A double-click instead toggles between zoom and move modes at the recorded
 * point.
 */
using Common.Core.Interfaces;
using Common.GLImageView.Models;
using Common.Infrastructure.Enums;
using Common.MVVM;
using Common.MVVM.Helper;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace Luminar5.UI.ViewModels.RightPanel.Library.Panorama;

public class PanoramaMoveViewModel : ObservableItem
{
    #region Public Properties

    public bool IsImageMoving => _isImageMoving;

    #endregion


    public PanoramaMoveViewModel(IPanoramaRenderManager renderManager)
    {
        _moveModel = new PanoramaMoveModel(renderManager);
    }


    #region Private Fields

    private readonly PanoramaMoveModel _moveModel;
    /// <summary>
    /// The last pointer position in the source control's coordinates. It is set by StartMove,
    /// SetMousePosition and each Move, and serves both as the drag anchor and as the double-click
    /// zoom point.
    /// </summary>
    private Point _mousePosition;
    private bool _isImageMoving;

    #endregion


    #region Public Methods

    /// <summary>
    /// Puts the model back into Zoom mode each time the control loads.
    /// </summary>
    public void LoadControlSettings()
    {
        _moveModel.ZoomModeChange(ZoomModeEnum.Zoom);
    }

    public void ResetControlSettings()
    {
    }

    /// <summary>
    /// The position is recorded before the click-count check, so a double-click zooms around the
    /// point just clicked. A single click starts a drag only in Move mode, only when the model
    /// allows moving, and only if mouse capture succeeds.
    /// </summary>
    public void StartMove(ZoomModeEnum zoomMode, MouseButtonEventArgs args)
    {
        var control = args.Source as Control;
        _mousePosition = args.GetPosition(control);

        if (args.ClickCount == 2)
        {
            StartZoom(zoomMode);
        }
        else
        {
            if (zoomMode != ZoomModeEnum.Move)
            {
                return;
            }

            if (!IsCanMoveImage())
            {
                return;
            }

            if (control != null && control.CaptureMouse())
            {
                _isImageMoving = true;
            }
        }
    }

    public bool IsCanMoveImage()
    {
        return _moveModel.IsCanMoveImage();
    }

    public void SetMousePosition(Point position)
    {
        _mousePosition = position;
    }

    public void StartZoom(ZoomModeEnum zoomMode)
    {
        RaiseZoomModeChangeEvent(zoomMode, _mousePosition);
    }

    public void StopMove()
    {
        _isImageMoving = false;
    }

    /// <summary>
    /// Unlike the parameterless overload, which only clears the flag, this one also releases mouse
    /// capture. It does nothing outside Move mode.
    /// </summary>
    public void StopMove(ZoomModeEnum zoomMode, MouseButtonEventArgs args)
    {
        if (zoomMode != ZoomModeEnum.Move)
        {
            return;
        }

        var control = args.Source as Control;
        if (control != null)
        {
            _isImageMoving = false;
            if (control.IsMouseCaptured)
            {
                control.ReleaseMouseCapture();
            }
        }
    }

    public void Move(Point currentImagePosition, MouseEventArgs args)
    {
        if (_isImageMoving)
        {
            var control = args.Source as Control;

            if (control == null)
            {
                return;
            }

            var position = args.GetPosition(control);
            // For example, an anchor of (100,50) and a pointer now at (110,45) give a delta of
            // (10,-5). The anchor then becomes (110,45), so the next event sends only the new
            // motion.
            _moveModel.MoveImage(position - _mousePosition,
                currentImagePosition);
            _mousePosition = position;
        }
    }


    /// <summary>
    /// Обрабатывает движение изображения с помощью жестов пальцев.  
    /// </summary>
    public void HandleManipulation(Point position, ManipulationDeltaEventArgs args, bool isPaintingMode = false)
    {
        if (args.Source is not Control)
        {
            return;
        }

        // Averages the scale of both axes; X 1.10 and Y 1.06 give 1.08.
        var deltaScale = (args.DeltaManipulation.Scale.X + args.DeltaManipulation.Scale.Y) / 2;

        // In painting mode, a scale within 0.07 of 1 is treated as a pan; for example, 1.05 pans.
        // Otherwise a scale change above 0.005 zooms about the gesture origin. A pure translation
        // pans only when exactly one manipulator is active.
        if (Math.Abs(deltaScale - 1) < 0.07 & isPaintingMode)
        {
            if (args.DeltaManipulation.Translation != default)
            {
                _moveModel.MoveImage(args.DeltaManipulation.Translation,
                    position);
            }
        }
        else if (Math.Abs((deltaScale - 1)) > 0.005)
        {
            _moveModel.ZoomScaleToPointChange(deltaScale, args.ManipulationOrigin);
        }
        else if (args.DeltaManipulation.Translation != default &&
                 args.Manipulators.Count() == 1)
        {
            _moveModel.MoveImage(args.DeltaManipulation.Translation, position);
        }
    }

    public void ZoomToPoint(MouseWheelEventArgs args)
    {
        var source = args.Source as Control;
        if (source != null)
        {
            // The image control is found by name inside the source. If it is not found, the wheel
            // event is ignored.
            var imageControl = source.FindChild("GlImageControl") as FrameworkElement;

            if (imageControl != null)
            {
                var areaPoint = args.GetPosition(imageControl);
                // Holds the width and height left around the image; a 1000x800 source with a
                // 900x600 image gives (100,200).
                var panel = new Point(source.ActualWidth - (imageControl.ActualWidth),
                    source.ActualHeight - imageControl.ActualHeight);
                _moveModel.ZoomScaleToPointChange(args.Delta, areaPoint, panel);
            }
        }
    }
    #endregion

    #region Private Methods

    private void RaiseZoomModeChangeEvent(ZoomModeEnum zoomMode,
        Point newPosition)
    {
        // From Zoom, this zooms to the point and switches to Move. From Move, it switches back to
        // Zoom. Any other mode does nothing.
        switch (zoomMode)
        {
            case ZoomModeEnum.Zoom:
                _moveModel.ZoomToPointWithZoomModeChange(
                    ZoomModeEnum.Move, newPosition);
                break;
            case ZoomModeEnum.Move:
                _moveModel.ZoomModeChange(ZoomModeEnum.Zoom);
                break;
        }
    }

    #endregion
}
