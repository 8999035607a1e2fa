/*
 * Turns mouse, wheel and touch input into pan and zoom calls on a GenerativeMoveModel it creates
 * from the render manager. Panning is stateful: StartMove records the pointer and captures the
 * mouse, Move sends the offset since the last event, and StopMove ends the pan and releases the
 * capture. A double click switches between fit and scroll zoom around the clicked point, while
 * wheel and pinch input zoom about a point.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Common.Infrastructure.Enums;
using Common.MVVM;
using Common.MVVM.Helper;
using Luminar5.UI.Models.RightPanel.Generative;
using Common.Core.Interfaces;


namespace Luminar5.UI.ViewModels.RightPanel.Library.Generative
{
    public class GenerativeMoveViewModel : ObservableItem
    {
        private readonly GenerativeMoveModel _moveModel;
        /// <summary>
        /// Last pointer position relative to the source control. It is set in StartMove and after
        /// each Move, so each move sends only the step since the previous event.
        /// </summary>
        private Point _mousePosition;
        /// <summary>
        /// Set only after the mouse capture succeeds, and cleared by either StopMove overload.
        /// </summary>
        private bool _isImageMoving;


        public bool IsImageMoving => _isImageMoving;

        public GenerativeMoveViewModel(IGenerativeRenderManager renderManager)
        {
            _moveModel = new GenerativeMoveModel(renderManager);
            
        }

        /// <summary>
        /// Loading settings always returns the view to fit mode.
        /// </summary>
        public void LoadControlSettings()
        {
            _moveModel.ZoomModeChange(ZoomModeEnum.Fit);
        }

        public void ResetControlSettings()
        {
            
        }

        /// <summary>
        /// The position is recorded and the double click is checked before the zoom mode, so a
        /// double click toggles zoom in any mode. Panning starts only in scroll mode, when the
        /// model allows it and the source control takes the mouse capture.
        /// </summary>
        public void StartMove(ZoomModeEnum zoomMode, MouseButtonEventArgs args)
        {
            Control sendControl = args.Source as Control;
            _mousePosition = args.GetPosition(sendControl);

            if (args.ClickCount == 2)
            {
                StartZoom(zoomMode);
                return;
            }

            if (zoomMode != ZoomModeEnum.Scroll)
                return;

            if (!IsCanMoveImage())
                return;

            if (sendControl == null)
                return;
            if (!sendControl.CaptureMouse())
                return;

            _isImageMoving = true;
        }

        public bool IsCanMoveImage()
        {
            return _moveModel.IsCanMoveImage();
        }
        
        public void StartZoom(ZoomModeEnum zoomMode)
        {
            RaiseZoomModeChangeEvent(zoomMode, _mousePosition);
        }

        /// <summary>
        /// Clears the flag without touching mouse capture, unlike the overload that takes event
        /// args.
        /// </summary>
        public void StopMove()
        {
            _isImageMoving = false;
        }

        /// <summary>
        /// Does nothing outside scroll mode or when the source is not a Control, matching the
        /// conditions StartMove needs before it begins a pan.
        /// </summary>
        public void StopMove(ZoomModeEnum zoomMode, MouseButtonEventArgs args)
        {
            if (zoomMode != ZoomModeEnum.Scroll)
                return;
            
            if (!(args.Source is Control sendControl))
                return;
            
            _isImageMoving = false;
            if (sendControl.IsMouseCaptured)
                sendControl.ReleaseMouseCapture();
        }

        /// <summary>
        /// Example: the pan starts at (100,100) and the pointer is now at (110,95), so the model
        /// gets the offset (10,-5) and the stored position becomes (110,95).
        /// </summary>
        public void Move(Point currentImagePosition, MouseEventArgs args)
        {
            if (!_isImageMoving)
                return;
            
            if (!(args.Source is Control sendControl))
                return;
            
            var svp = args.GetPosition(sendControl);
            
            _moveModel.MoveImage(svp - _mousePosition, currentImagePosition);

            _mousePosition = svp;
        }

        /// <summary>
        /// The scale is the average of the X and Y factors, so X 1.1 and Y 1.0 give 1.05. In
        /// painting mode, a scale within 0.07 of 1 is treated as a pan and cannot zoom. Otherwise a
        /// change above 0.005 zooms about the manipulation origin, and a plain translation pans
        /// only with a single manipulator.
        /// </summary>
        public void HandleManipulation(Point position, ManipulationDeltaEventArgs args, bool isPaintingMode = false)
        {
            if (args.Source is Control sendControl)
            {
                var scale = (args.DeltaManipulation.Scale.X + args.DeltaManipulation.Scale.Y) / 2;
                var original = 1;
                if (Math.Abs(scale - original) < 0.07 & isPaintingMode)
                {
                        if (args.DeltaManipulation.Translation != new Vector())
                        {
                            _moveModel.MoveImage(args.DeltaManipulation.Translation, position);
                        }
                        return;
                }

                //zoom
                if (Math.Abs(scale - original) > 0.005)
                {
                    _moveModel.ZoomScaleToPointChange(scale, args.ManipulationOrigin);
                    return;
                }
                
                //move with finger
                if (args.DeltaManipulation.Translation != new Vector() && args.Manipulators.Count() == 1)
                {
                    _moveModel.MoveImage(args.DeltaManipulation.Translation, position);
                    return;
                }
            }
        }
        
        /// <summary>
        /// The offset passed to the model is the width and height left over between the source
        /// control and the named GlImageControl inside it. Without that child, the wheel event does
        /// nothing.
        /// </summary>
        public void ZoomToPoint(MouseWheelEventArgs args)
        {
            if (args.Source is Control sendControl)
            {
                var sendSource = (FrameworkElement)sendControl;
                var glImageControl = sendSource.FindChild("GlImageControl") as FrameworkElement;
                if (glImageControl != null)
                {
                    Point mousePosition = args.GetPosition(glImageControl);
                    Point sendControlOffset = new Point(sendSource.ActualWidth - glImageControl.ActualWidth, sendSource.ActualHeight - glImageControl.ActualHeight);
                    _moveModel.ZoomScaleToPointChange(args.Delta, mousePosition, sendControlOffset);
                }

            }
        }
        
        /// <summary>
        /// Fit switches to scroll mode zoomed at the given point, and scroll returns to fit. Any
        /// other mode is left unchanged.
        /// </summary>
        private void RaiseZoomModeChangeEvent(ZoomModeEnum zoomMode, Point newPosition)
        {
            switch (zoomMode)
            {
                case ZoomModeEnum.Fit:
                    _moveModel.ZoomToPointWithZoomModeChange(ZoomModeEnum.Scroll, newPosition);
                    break;
                case ZoomModeEnum.Scroll:
                    _moveModel.ZoomModeChange(ZoomModeEnum.Fit);
                    break;
            }
        }
    }
}
