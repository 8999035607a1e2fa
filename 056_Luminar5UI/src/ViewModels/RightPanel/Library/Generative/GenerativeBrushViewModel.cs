/*
 * Turns WPF mouse and touch events on the image view into start, draw, stop and cancel calls on a
 * brush model built from the render manager. A mouse stroke starts when StartBrush finds the Image
 * inside the source control's parent Grid and captures the mouse. Moves are then measured relative
 * to that Image until StopBrush or CancelBrush clears it. A non-null _zoomElement is what marks a
 * mouse stroke as being in progress. Enter and Leave raise the hover events that the panel uses to
 * show and hide the mask.
 */
using Common.Core.Interfaces;
using Common.Core.Interfaces.ImageView;
using Common.Core.Models.Zoom.Points;
using Common.Infrastructure.Enums;
using Luminar5.UI.Models.RightPanel.Generative;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Helpers;
using Common.Infrastructure.Logics;
using Common.MVVM;
using Common.MVVM.Helper;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Identity;
using Common.Core.Models;
using Common.Core.Models.RectangleComponents;

namespace Luminar5.UI.ViewModels.RightPanel.Library.Generative
{
    public class GenerativeBrushViewModel : ObservableItem, IGenerativeBrushViewModel, IBaseBrushViewModel,
        IGenerativeBrushStateReporter, IBaseBrushStateReporter
    {
        private readonly GenerativeBrushModel _brushModel;
        /// <summary>
        /// The Image that positions are measured against during a stroke; null whenever no stroke
        /// is active.
        /// </summary>
        private FrameworkElement _zoomElement;
        /// <summary>
        /// Filled while the pointer hovers and cleared on Leave.
        /// </summary>
        private FrameworkElement _moveElement;

        /// <summary>
        /// Set once the hover element has been searched for, so MoveMouse does not search again on
        /// every move outside a stroke.
        /// </summary>
        private bool _isMouseEntered;

        public Action StartMoveImage;
        public Action StopMoveImage;

        public event Action MouseEnter;
        public event Action MouseLeave;

        public GenerativeBrushViewModel(IGenerativeRenderManager renderManager)
        {
            _brushModel = new GenerativeBrushModel(renderManager);
        }

        public void LoadControlSettings(IControlSettings controlSettings)
        {
            _brushModel.LoadModel(controlSettings);
        }

        public void ResetControlSettings()
        {
            _brushModel.UnloadModel();
        }

        /// <summary>
        /// Touch start: ignored when no Image is found or it has no size yet, for example before
        /// layout; it uses the manipulation origin without capturing input.
        /// </summary>
        public void StartBrush(ZoomModeEnum zoomMode, ManipulationStartedEventArgs args)
        {
            if (args.Source is Control grid)
            {
                _zoomElement = GetZoomElement(grid);
                if (_zoomElement == null)
                {
                    return;
                }

                if (_zoomElement.ActualWidth == 0.0 || _zoomElement.ActualHeight == 0.0)
                {
                    return;
                }

                _brushModel.RaiseStartDraw(args.ManipulationOrigin);
            }
        }

        public void StartBrush(ZoomModeEnum zoomMode, MouseButtonEventArgs args)
        {
            // The second click of a double-click is ignored, so it does not begin another stroke.
            if (2 == args.ClickCount)
            {
                return;
            }

            if (args.Source is Control grid)
            {
                _zoomElement = GetZoomElement(grid);

                if (_zoomElement == null || _zoomElement.ActualHeight == 0 || _zoomElement.ActualWidth == 0)
                    return;

                // The stroke starts only if capture succeeds, so moves outside the control keep
                // arriving until the button is released.
                if (grid.CaptureMouse())
                {
                    var currentControlPosition = args.GetPosition(_zoomElement);
                    _brushModel.RaiseStartDraw(currentControlPosition);
                }
            }
        }

        public void StopBrush(ZoomModeEnum zoomMode, ManipulationCompletedEventArgs args)
        {
            // Acts only when a stroke was started, which is when _zoomElement was set.
            if (_zoomElement != null && args.Source is Control grid)
            {
                StopBrush();
            }
        }

        public void StopBrush(ZoomModeEnum zoomMode, MouseButtonEventArgs args)
        {
            if (_zoomElement != null && args.Source is Control grid)
            {
                grid.ReleaseMouseCapture();
                StopBrush();
            }
        }

        /// <summary>
        /// Clearing the element first stops MoveMouse from sending more points; RaiseStopDraw ends
        /// the stroke normally, whereas CancelBrush calls CancelDraw.
        /// </summary>
        public void StopBrush()
        {
            _zoomElement = null;
            _brushModel.RaiseStopDraw();
        }

        public void CancelBrush()
        {
            _zoomElement = null;
            _brushModel.CancelDraw();
        }

        /// <summary>
        /// During a stroke, points are taken relative to the Image; otherwise, before the first
        /// hover lookup, the move only records the element under the pointer.
        /// </summary>
        public void MoveMouse(Point currentImagePosition, MouseEventArgs args)
        {
            if (_zoomElement != null)
            {
                var currentControlPosition = args.GetPosition(_zoomElement);
                _brushModel.RaiseDrawing(currentControlPosition);
            }
            else if (!_isMouseEntered)
            {
                GetMoveElement(args);
            }
        }

        public void HandleManipulation(Point position, ManipulationDeltaEventArgs args)
        {
            if (args.Source is Control grid)
            {
                // Deltas with no translation are skipped, so repeated identical points are not
                // drawn.
                if (args.DeltaManipulation.Translation != new Vector())
                {
                    var manipulationPosition = args.ManipulationOrigin;
                    _brushModel.RaiseDrawing(manipulationPosition);
                }
            }
        }

        /// <summary>
        /// Unlike StartBrush, this skips the Image size checks and does not set _zoomElement.
        /// </summary>
        public void HandleManipulationStarted(ManipulationStartedEventArgs args)
        {
            if (args.Source is Control grid)
            {
                _brushModel.RaiseStartDraw(args.ManipulationOrigin);
            }
        }

        public void Enter(Point currentImagePosition, MouseEventArgs args)
        {
            MouseEnter?.Invoke();
            GetMoveElement(args);
        }

        public void Leave(Point currentImagePosition, MouseEventArgs args)
        {
            MouseLeave?.Invoke();
            _moveElement = null;
            _isMouseEntered = false;
        }

        private static FrameworkElement GetZoomElement(Control mainGrid)
        {
            // The parent is cast with "as", so a parent that is not a Grid gives the search a null
            // container.
            return mainGrid == null ? null : UIHelper.FindChild<Image>(mainGrid.Parent as Grid);
        }

        private void GetMoveElement(MouseEventArgs args)
        {
            if (args.Source is Control control)
            {
                _moveElement = GetZoomElement(control);
            }

            _isMouseEntered = true;
        }
    }
}
