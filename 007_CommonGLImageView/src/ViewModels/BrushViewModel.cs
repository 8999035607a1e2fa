/*
 * Turns mouse and touch input over the image into draw events on a BrushModel built from the
 * render manager. StartBrush looks for the Image in the source control's parent Grid. It keeps
 * that Image in _zoomElement only if it has a nonzero size, so a non-null _zoomElement marks a
 * stroke in progress. MoveMouse reports positions relative to that element as drawing. With no
 * stroke but a hovered view, it reports them relative to _moveElement as moving. StopBrush clears
 * the element and ends the stroke.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Common.GLImageView.Models;
using Common.Infrastructure.Enums;
using Common.MVVM;
using Common.MVVM.Helper;
using Common.Core.Interfaces.ImageView;
using Common.Core.Interfaces;

namespace Common.GLImageView.ViewModels
{
    public class BrushViewModel : ObservableItem, IBrushViewModel, IBrushStateReporter
    {
        #region Fields

        private readonly BrushModel _brushModel;

        /// <summary>
        /// Set between a successful StartBrush and its StopBrush; while it is null, both StopBrush
        /// overloads do nothing.
        /// </summary>
        private FrameworkElement _zoomElement;

        private FrameworkElement _moveElement;

        #endregion

        #region Events

        public Action StartMoveImage;
        public Action StopMoveImage;

        public event Action MouseEnter;
        public event Action MouseLeave;

        #endregion

        #region Constructors

        public BrushViewModel(IRenderManager renderManager)
        {
            _brushModel = new BrushModel(renderManager);
        }

        #endregion

        #region Methods

        public void LoadControlSettings(IControlSettings controlSettings)
        {
            _brushModel.LoadModel(controlSettings);
        }

        public void ResetControlSettings()
        {
            _brushModel.UnloadModel();
        }

        #endregion

        #region IImageViewModel Implementation

        public void StartBrush(ZoomModeEnum zoomMode, ManipulationStartedEventArgs args)
        {
            // sometimes manipulation is started when zoom_grid is not loaded yet

            var mainGrid = args.Source as System.Windows.Controls.Control;

            if (mainGrid != null)
            {
                _zoomElement = GetZoomElement(mainGrid);

                // A zero ActualWidth or ActualHeight means the image is not laid out yet; the
                // element is dropped so later moves and stops are ignored.
                if (_zoomElement != null && _zoomElement.ActualWidth != 0 && _zoomElement.ActualHeight != 0)
                {
                    _brushModel.RaiseStartDraw(args.ManipulationOrigin);
                }
                else
                {
                    _zoomElement = null;
                }
            }
        }

        public void StartBrush(ZoomModeEnum zoomMode, MouseButtonEventArgs args, NavigationToViewEnum ctrlType)
        {
            // A double click starts no stroke unless the caller is the GL image viewer; for
            // example, ClickCount 2 with NavigationToViewEnum.None returns here.
            if (args.ClickCount == 2 && ctrlType != NavigationToViewEnum.GLImageViewer)
            {
                return;
            }

            var mainGrid = args.Source as System.Windows.Controls.Control;

            if (mainGrid == null) { return; }

            _zoomElement = GetZoomElement(mainGrid);

            if (_zoomElement == null || _zoomElement.ActualHeight == 0 || _zoomElement.ActualWidth == 0) { _zoomElement = null; return; }

            // Mouse capture keeps move and button-up events coming to the control while the drag
            // leaves it; if capture fails, no stroke starts and the element is cleared.
            if (_zoomElement != null && mainGrid.CaptureMouse())
            {
                var imagePoint = args.GetPosition(_zoomElement);
                _brushModel.RaiseStartDraw(imagePoint);
            }
            else
            {
                _zoomElement = null;
            }
        }

        public void StopBrush(ZoomModeEnum zoomMode, ManipulationCompletedEventArgs args)
        {
            if (_zoomElement != null && args.Source is System.Windows.Controls.Control)
            {
                _zoomElement = null;
                _brushModel.RaiseStopDraw();
            }
        }

        public void StopBrush(ZoomModeEnum zoomMode, MouseButtonEventArgs args)
        {
            if (_zoomElement != null)
            {
                if (args.Source is System.Windows.Controls.Control mainGrid)
                {
                    // Releases the capture taken by the mouse overload of StartBrush.
                    mainGrid.ReleaseMouseCapture();
                    _zoomElement = null;
                    _brushModel.RaiseStopDraw();
                }
            }
        }

        public void MoveMouse(Point currentImagePosition, MouseEventArgs args)
        {
            if (_zoomElement != null)
            {
                var zoomPosition = args.GetPosition(_zoomElement);
                _brushModel.RaiseDrawing(zoomPosition);
            }
            else if (_moveElement != null)
            {
                var zoomPosition = args.GetPosition(_moveElement);
                _brushModel.RaiseMoving(zoomPosition);
            }
        }

        /// <summary>
        /// Each delta with nonzero translation sends a start and then a drawing event at
        /// ManipulationOrigin; a delta with zero translation sends nothing.
        /// </summary>
        public void HandleManipulation(Point position, ManipulationDeltaEventArgs args)
        {
            if (args.Source is System.Windows.Controls.Control)
            {
                if (args.DeltaManipulation.Translation != default(Vector))
                {
                    _brushModel.RaiseStartDraw(args.ManipulationOrigin);
                    Point imagePosition = args.ManipulationOrigin;
                    _brushModel.RaiseDrawing(imagePosition);
                }
            }
        }

        /// <summary>
        /// A source that is not a Control leaves _moveElement unchanged and raises no MouseEnter;
        /// the found element's size is not checked here.
        /// </summary>
        public void Enter(Point currentImagePosition, MouseEventArgs args)
        {
            var mainGrid = args.Source as System.Windows.Controls.Control;
            if (mainGrid == null) { return; }
            _moveElement = GetZoomElement(mainGrid);
            MouseEnter?.Invoke();
        }

        public void Leave(Point currentImagePosition, MouseEventArgs args)
        {
            _moveElement = null;
            MouseLeave?.Invoke();
        }

        /// <summary>
        /// Searches the control's parent Grid for an Image, so the image must share that Grid with
        /// the control; a parent that is not a Grid passes null to FindChild.
        /// </summary>
        private FrameworkElement GetZoomElement(System.Windows.Controls.Control mainGrid)
        {
            if (mainGrid == null) { return null; }

            return UIHelper.FindChild<System.Windows.Controls.Image>(mainGrid.Parent as System.Windows.Controls.Grid);
        }

        #endregion
    }
}
