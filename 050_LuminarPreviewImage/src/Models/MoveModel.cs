/*
 * Turns mouse, touch-manipulation and wheel input on the preview into pan and zoom calls on the
 * render manager's image state, keeping only the last pointer position and a moving flag. A mouse
 * pan runs StartMove, then Move for each mouse move, then StopMove. StartMove records the pointer
 * and sets the flag only in ZoomedToScreen mode, when the image state allows moving and the source
 * control takes mouse capture. Move pans by the pointer delta since the previous event, and
 * StopMove clears the flag and releases capture. Touch gestures go through HandleManipulation,
 * which chooses zoom or pan for each delta, and wheel input goes to ZoomToPoint.
 */
namespace Luminar.PreviewImage.Models
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Common.Core.Interfaces;
    using Common.Core.Interfaces.ImageView;
    using Common.Infrastructure.Enums;
    using Common.Infrastructure.Logics;
    using Common.Infrastructure.Models;

    public class MoveModel
    {
        private readonly IRenderManager _renderManager;
        /// <summary>
        /// Pointer position relative to the source control at the last StartMove or Move; Move
        /// subtracts it to get each pan step.
        /// </summary>
        private Point _mousePosition;
        /// <summary>
        /// Set by either StartMove overload and cleared by either StopMove; Move does nothing while
        /// it is false.
        /// </summary>
        private bool _isImageMoving;

        public MoveModel(IRenderManager renderManager)
        {
            _renderManager = renderManager;
        }

        /// <summary>
        /// Only the start zoom mode is applied; a null StartZoomMode leaves the image state's zoom
        /// mode unchanged.
        /// </summary>
        public void LoadControlSettings(IControlSettings controlSettings)
        {
            if (controlSettings.StartZoomMode != null)
            {
                ZoomModeChange(controlSettings.StartZoomMode.Value);
            }
        }

        public void ResetControlSettings()
        {
        }

        /// <summary>
        /// Touch start sets the flag without the zoom-mode and IsCanMoveImage checks the mouse
        /// overload makes; touch panning itself goes through HandleManipulation, not Move.
        /// </summary>
        public void StartMove(ZoomModeEnum zoomMode, System.Windows.Input.ManipulationStartedEventArgs args)
        {
            _isImageMoving = true;
        }

        public void StartMove(ZoomModeEnum zoomMode, System.Windows.Input.MouseButtonEventArgs args)
        {
            var currentControl = args.Source as Control;
            // The position is recorded before the double-click and mode checks, so it is refreshed
            // even when no pan starts.
            _mousePosition = args.GetPosition(currentControl);

            // A double click navigates away even when the image can be panned; no pan starts
            // after it.
            if (args.ClickCount == 2)
            {
                NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.CurrentView);
                return;
            }

            if (zoomMode != ZoomModeEnum.ZoomedToScreen)
            {
                return;
            }

            if (IsCanMoveImage() == false)
            {
                return;
            }

            // Capture keeps mouse moves and the button release routed to this control after the
            // pointer leaves it; if capture fails, the flag keeps its previous value.
            if (currentControl != null && currentControl.CaptureMouse())
            {
                _isImageMoving = true;
            }
        }

        public void StopMove()
        {
            _isImageMoving = false;
        }

        /// <summary>
        /// Outside ZoomedToScreen this returns at once, leaving the flag and any capture untouched;
        /// the parameterless StopMove clears the flag in every case.
        /// </summary>
        public void StopMove(ZoomModeEnum zoomMode, System.Windows.Input.MouseButtonEventArgs args)
        {
            if (zoomMode != ZoomModeEnum.ZoomedToScreen)
            {
                return;
            }

            var currentControl = args.Source as Control;

            if (currentControl != null)
            {
                _isImageMoving = false;
                if (currentControl.IsMouseCaptured)
                {
                    currentControl.ReleaseMouseCapture();
                }
            }
        }

        public void Move(Point currentImagePosition, System.Windows.Input.MouseEventArgs args)
        {
            if (!_isImageMoving)
            {
                return;
            }

            if (!(args.Source is Control currentControl))
            {
                return;
            }

            var position = args.GetPosition(currentControl);
            // Example: last position (100, 50), now (110, 45): the image moves by (10, -5), and
            // (110, 45) becomes the reference for the next move.
            MoveImage(position - _mousePosition, currentImagePosition);
            _mousePosition = position;
        }

        public void HandleManipulation(Point position, System.Windows.Input.ManipulationDeltaEventArgs args, bool isPaintingMode = false)
        {
            if (args.Source is Control)
            {
                // Averages the horizontal and vertical scale factors of this delta; for example,
                // 1.1 and 1.0 give 1.05, a 5% zoom step.
                var scaleInfo = (args.DeltaManipulation.Scale.X + args.DeltaManipulation.Scale.Y) / 2;

                // In painting mode a scale within 0.07 of 1 is treated as a pan, so slight pinch
                // changes do not zoom; for example, 1.05 pans here but would zoom outside painting
                // mode.
                if (Math.Abs(scaleInfo - 1) < 0.07 & isPaintingMode)
                {
                    if (args.DeltaManipulation.Translation != new Vector())
                    {
                        MoveImage(args.DeltaManipulation.Translation, position);
                    }

                    return;
                }

                // Outside painting mode, any change above 0.005 zooms around the gesture origin;
                // otherwise a non-zero translation pans only with exactly one manipulator, so a
                // two-finger drift without scale does nothing.
                if (Math.Abs(scaleInfo - 1) > 0.005)
                {
                    ZoomScaleToPointChange(scaleInfo, args.ManipulationOrigin);
                }
                else if (args.DeltaManipulation.Translation != new Vector() && args.Manipulators.Count() == 1)
                {
                    MoveImage(args.DeltaManipulation.Translation, position);
                }
            }
        }

        private void ZoomScaleToPointChange(double scale, Point manipulationOrigin)
        {
            _renderManager.ImageState.ZoomScaleToPointChange(scale, manipulationOrigin);
        }

        /// <summary>
        /// Wheel overload: passes the raw integer wheel Delta (in WPF usually ±120 per notch),
        /// which selects the image state's step-based zoom rather than the factor-based overload.
        /// </summary>
        private void ZoomScaleToPointChange(int scaleDelta, Point newPosition)
        {
            _renderManager.ImageState.ZoomScaleToPointChange(scaleDelta, newPosition);
        }

        public void ZoomToPoint(System.Windows.Input.MouseWheelEventArgs args)
        {
            if (args.Source is Control mainControl)
            {
                var position = args.GetPosition(mainControl);
                ZoomScaleToPointChange(args.Delta, position);
            }
        }

        private void RaiseZoomModeChangeEvent(ZoomModeEnum zoomMode, Point newPosition)
        {
            switch (zoomMode)
            {
                case ZoomModeEnum.FitToScreen:
                    ZoomToPointWithZoomModeChange(ZoomModeEnum.ZoomedToScreen, newPosition);
                    break;
                case ZoomModeEnum.ZoomedToScreen:
                    ZoomModeChange(ZoomModeEnum.FitToScreen);
                    break;
            }
        }

        private void ZoomToPointWithZoomModeChange(ZoomModeEnum zoomMode, Point newZoomPosition)
        {
            _renderManager.ImageState.ZoomToPointWithZoomModeChange(zoomMode, newZoomPosition);
        }

        private void ZoomModeChange(ZoomModeEnum zoomMode)
        {
            _renderManager.ImageState.ZoomModeChange(zoomMode);
        }

        private void MoveImage(Vector vector, Point currentImagePosition)
        {
            _renderManager.ImageState.MoveImage(vector, currentImagePosition);
        }

        private bool IsCanMoveImage()
        {
            return _renderManager.ImageState.IsCanMoveImage();
        }
    }
}
