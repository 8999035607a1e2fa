/*
 * Turns mouse drags on a panorama preview control into shift and rotation of the current image
 * composer. While no drag is active, CheckArea decides from the pointer position whether a press
 * will rotate or shift: the outer 12% band on each side means rotate, and the rest of the control
 * means shift. StartMove captures the mouse and switches the composer to fast rendering. Move then
 * feeds per-event deltas to MoveImage or RotateImage, and StopMove releases capture and finishes
 * fast rendering. The offset and angle accumulators reset at both start and stop, so each drag
 * sends totals measured from where it began.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Common.Core.Extensions;
using Common.Core.Interfaces;
using Common.Core.Models.Image;
using Common.Core.Models.Image.Renders.Panoramas;
using Common.Core.Models.Renders.Rectangle;
using Common.Core.Models.Renders.Transform;
using Common.Core.Models.Renders.Transformation;
using Common.ImageProcessing.Interfaces;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Enums.Cursors;
using Common.MVVM;
using Luminar.DAM.Core.Interfaces;

namespace Luminar5.UI.ViewModels.RightPanel.Library.Panorama
{
    public class PanoramaShiftViewModel : ObservableItem
    {
        /// <summary>
        /// A percentage, not pixels: the rotate band is 12% of the control's width at the left and
        /// right and 12% of its height at the top and bottom.
        /// </summary>
        private const double RotateSector = 12;
        private readonly IPanoramaRenderManager _renderManager;
        private readonly IPanoramaComposerStorage _panoramaComposer;
        /// <summary>
        /// Move takes deltas against this point and then overwrites it, so each delta covers only
        /// the span since the previous mouse event.
        /// </summary>
        private Point _mousePosition;
        private bool _isImageShift;
        private bool _isImageRotate;
        /// <summary>
        /// Running normalized shift for the current drag, with each axis kept in [-1, 1] by
        /// CheckValue.
        /// </summary>
        private Point _currentOffset;
        /// <summary>
        /// Running rotation in radians for the current drag, built from GetCorner increments.
        /// </summary>
        private float _angle;

        public bool IsImageMoving => _isImageShift || _isImageRotate;
        public RotateEnum RotateArea { get; set; }

        public PanoramaShiftViewModel(IPanoramaRenderManager renderManager, IPanoramaComposerStorage panoramaComposer)
        {
            _renderManager = renderManager;
            _panoramaComposer = panoramaComposer;
        }

        public void StartMove(MouseButtonEventArgs args)
        {
            var control = args.Source as Control;
            // The position is recorded before the ImageState check, so the first Move delta is
            // measured from the press point.
            _mousePosition = args.GetPosition(control);

            if (!IsCanMoveImage())
                return;

            // The drag flags are set only when capture succeeds; without them Move returns at
            // once. Fast rendering is still started below whenever ImageState exists.
            if (control is not null && control.CaptureMouse())
            {
                if (IsRotateArea())
                    _isImageRotate = true;
                else
                    _isImageShift = true;
            }
            _currentOffset = new Point(0,0);
            _angle = 0;
            
            _panoramaComposer.CurrentImageComposer.StartFastRender();
        }

        public void StopMove(MouseButtonEventArgs args)
        {
            // Flags are cleared and capture released only when the event source is a Control.
            // FinishFastRender and the accumulator reset run either way.
            if (args.Source is Control control)
            {
                _isImageShift = false;
                _isImageRotate = false;
                if (control.IsMouseCaptured)
                    control.ReleaseMouseCapture();
            }
            
            _panoramaComposer.CurrentImageComposer.FinishFastRender();
            _currentOffset = new Point(0,0);
            _angle = 0;
        }

        public void Move(MouseEventArgs args)
        {
            if (!_isImageShift && !_isImageRotate)
                return;

            if (args.Source is not Control control)
                return;

            var currentPoint = args.GetPosition(control);

            if (_isImageShift)
                MoveImage(currentPoint - _mousePosition);
            else
                RotateImage(args, currentPoint - _mousePosition);
            
            _mousePosition = currentPoint;
        }

        /// <summary>
        /// Skipped during a drag, so RotateArea keeps the mode chosen at press time until StopMove.
        /// </summary>
        public void CheckArea(MouseEventArgs args)
        {
            if (_isImageRotate || _isImageShift)
                return;
            if (args.Source is Control control)
            {
                var currentPosition = args.GetPosition(control);
                RotateArea = GetRotateArea(control.ActualWidth, control.ActualHeight, currentPosition, RotateSector);
            }
        }

        public bool IsRotateArea() => RotateArea != RotateEnum.None;

        /// <summary>
        /// Corners are tested before edges, and left before right. Example: width 500, height 400,
        /// sector 12 gives bands of 60 and 48. Point (30,20) gives UpLeft, (30,200) gives Left,
        /// (250,380) gives Down because 380 &gt; 352, and (250,200) gives None.
        /// </summary>
        private RotateEnum GetRotateArea(double width, double height, Point currentPosition, double rotateSector)
        {
            double rotateAreaForWidth = width * rotateSector / 100;
            double rotateAreaForHeight = height * rotateSector / 100;

            if (currentPosition.X < rotateAreaForWidth)
            {
                if (currentPosition.Y < rotateAreaForHeight)
                    return RotateEnum.UpLeft;
                if (currentPosition.Y > height - rotateAreaForHeight)
                    return RotateEnum.DownLeft;
                return RotateEnum.Left;
            }

            if (currentPosition.X > width - rotateAreaForWidth)
            {
                if (currentPosition.Y < rotateAreaForHeight)
                    return RotateEnum.UpRight;
                if (currentPosition.Y > height - rotateAreaForHeight)
                    return RotateEnum.DownRight;
                return RotateEnum.Right;
            }
            
            if (currentPosition.Y < rotateAreaForHeight)
                return RotateEnum.Up;
            if (currentPosition.Y > height - rotateAreaForHeight)
                return RotateEnum.Down;

            return RotateEnum.None;
        }

        private void MoveImage(Vector offset)
        {
            var inputInfo = _renderManager.ImageState?.ImageStateInfo;
            if (inputInfo is null)
                return;

            // These guards keep the divisions below from using a zero or negative image size or
            // scale.
            if (inputInfo.ImagePixelSize.Width <= 0 || inputInfo.ImagePixelSize.Height <= 0 ||
                inputInfo.Scale <= 0)
                return;

            var size = inputInfo.ImagePixelSize;
            var currentOffset = offset.ToOffset().ToVector();

            // Converts the screen delta into a fraction of the image size. Example: dx 10,
            // DpiScale 1.5, Scale 0.5 and width 3000 give 10*1.5/(0.5*3000) = 0.01.
            var input = new Offset(
                currentOffset.X * inputInfo.DpiScale / (inputInfo.Scale * size.Width),
                currentOffset.Y * inputInfo.DpiScale / (inputInfo.Scale * size.Height));

            // Clamping is done per axis after each addition, so dragging past a limit and then
            // back responds at once.
            _currentOffset.X = CheckValue(_currentOffset.X + input.X);
            _currentOffset.Y = CheckValue(_currentOffset.Y + input.Y);
            
            _panoramaComposer.CurrentImageComposer?.SetShiftVector(new Offset( _currentOffset.X, _currentOffset.Y));
        }

        private void RotateImage(MouseEventArgs args, Vector offset)
        {
            if (args.Source is not Control control)
                return;

            var currentPosition = args.GetPosition(control);
            // A 50% sector splits the whole control into eight regions around its centre, so the
            // rotation direction follows the current pointer position. Only a point exactly on the
            // centre lines returns None, and then the press-time RotateArea is used instead.
            var rotateSector = GetRotateArea(control.ActualWidth, control.ActualHeight, currentPosition, 50);
            var inputInfo = _renderManager.ImageState?.ImageStateInfo;

            if (inputInfo is null)
                return;

            if (inputInfo.ImagePixelSize.Width <= 0 || inputInfo.ImagePixelSize.Height <= 0 ||
                inputInfo.Scale <= 0)
                return;

            _angle += GetCorner(rotateSector != RotateEnum.None ? rotateSector : RotateArea, offset.ToOffset().ToVector(),
                inputInfo.DpiScale);

            _panoramaComposer.CurrentImageComposer?.SetRotation(_angle);
        }

        /// <summary>
        /// Chooses a sign combination of the pointer delta for each region and returns the result
        /// as a radian increment. RotateEnum.None leaves the angle at 0.
        /// </summary>
        private float GetCorner(RotateEnum rotateMode, Vector delta, double dpiScale)
        {
            double angle = 0;
            switch (rotateMode)
            {
                case RotateEnum.UpLeft:
                    angle = -delta.X + delta.Y;
                    break;
                case RotateEnum.Up:
                    angle = -delta.X + delta.Y;
                    break;
                case RotateEnum.UpRight:
                    angle = -delta.X - delta.Y;
                    break;
                case RotateEnum.Right:
                    angle = delta.X - delta.Y;
                    break;
                case RotateEnum.DownRight:
                    angle = delta.X - delta.Y;
                    break;
                case RotateEnum.Down:
                    angle = delta.X - delta.Y;
                    break;
                case RotateEnum.DownLeft:
                    angle = delta.X + delta.Y;
                    break;
                case RotateEnum.Left:
                    angle = -delta.X + delta.Y;
                    break;
            }

            // This scale gives 1/8 degree per pixel at DpiScale 1. Example: Right region, delta
            // (4,-4) gives 4-(-4) = 8, and 8*π/1440 ≈ 0.0175 rad, which is 1 degree.
            return (float)(angle * (Math.PI / (8 * dpiScale * 180)));
        }

        private bool IsCanMoveImage() => _renderManager.ImageState != null;

        /// <summary>
        /// Clamps to [-1, 1]. For example, 1.2 becomes 1, -3 becomes -1, and 0.4 is returned
        /// unchanged.
        /// </summary>
        private double CheckValue(double value)
        {
            double result = value;
            if (value > 1)
                result = 1;
            if (value < -1)
                result = -1;
            return result;
        }
    }
}
