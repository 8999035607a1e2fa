/*
 * Connects the zoomable preview surface to two models. ZoomImageModel owns zoom mode, scale and
 * position and reports them through events that are copied into bindable properties. MoveModel
 * receives mouse, wheel and touch input for panning and zooming. The view binds AvailableWidth and
 * AvailableHeight, and the zoom model reads them back through the GetSizeView delegate set in
 * Init; PreviewImageViewModel hands the same delegate to its preview model. The mouse button and
 * move commands refresh the cursor from IsCanMoveImage before passing the event on.
 */
using Common.Core.Interfaces;
using Common.Core.Interfaces.ImageView;
using Common.Infrastructure.Enums;
using Common.MVVM;
using Luminar.PreviewImage.Models;
using Prism.Commands;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using Common.Cursors.Helpers;

namespace Luminar.PreviewImage.ViewModels
{
    public class ZoomImageViewModel : ObservableItem, IZoomImageViewModel
    {
        #region Fields

        /// <summary>
        /// Raises ZoomModeChanged, ZoomScaleChanged and ZoomPositionChanged. UpdateZoomCursor also
        /// asks it for IsCanMoveImage.
        /// </summary>
        private readonly ZoomImageModel _zoomImageModel;
        /// <summary>
        /// Receives all pointer and touch input, with the current ZoomMode or ZoomPosition passed
        /// in on each call.
        /// </summary>
        private readonly MoveModel _moveModel;
        private Cursor _zoomCursor;
        private bool _imageIsVisible;
        /// <summary>
        /// Space the view gives the image. OnGetSizeView returns it, together with
        /// _availableHeight, as a Size.
        /// </summary>
        private double _availableWidth;
        private double _availableHeight;
        private double _scale;
        /// <summary>
        /// Preview size in pixels, set by SetActualPreviewSize.
        /// </summary>
        private Size _imagePixelSize;
        private Size _controlSize;
        private Point _zoomPosition;
        private ZoomModeEnum _zoomMode;

        /// <summary>
        /// Each command field is created on the first read of its property and then reused.
        /// </summary>
        private DelegateCommand _sizeChangedCommand;
        private DelegateCommand<MouseButtonEventArgs> _mouseLeftButtonDownCommand;
        private DelegateCommand<MouseButtonEventArgs> _mouseLeftButtonUpCommand;
        private DelegateCommand<MouseEventArgs> _mouseEnterCommand;
        private DelegateCommand<MouseEventArgs> _mouseLeaveCommand;
        private DelegateCommand<MouseEventArgs> _mouseMoveCommand;
        private DelegateCommand<MouseWheelEventArgs> _mouseWheelCommand;
        private DelegateCommand<ManipulationStartedEventArgs> _manipulationStartedCommand;
        private DelegateCommand<ManipulationDeltaEventArgs> _manipulationDeltaCommand;
        private DelegateCommand<ManipulationInertiaStartingEventArgs> _manipulationInertiaStartingCommand;
        private DelegateCommand<ManipulationCompletedEventArgs> _manipulationCompletedCommand;

        #endregion

        #region Ctor

        public ZoomImageViewModel(Common.Core.Interfaces.IRenderManager renderManager)
        {
            _zoomImageModel = new ZoomImageModel(renderManager);
            _moveModel = new MoveModel(renderManager);
            // Visible from the start; nothing in this class sets it false.
            ImageIsVisible = true;
            Init();
        }

        #endregion

        #region Bindings

        #region ZoomCursor

        public Cursor ZoomCursor
        {
            get => _zoomCursor;
            set
            {
                if (_zoomCursor != value)
                {
                    _zoomCursor = value;
                    RaisePropertyChanged(() => ZoomCursor);
                }
            }
        }

        #endregion

        #region ImagePixelSize

        public Size ImagePixelSize
        {
            get => _imagePixelSize;
            set
            {
                if (_imagePixelSize != value)
                {
                    _imagePixelSize = value;
                    RaisePropertyChanged(() => ImagePixelSize);
                }
            }
        }

        #endregion

        #region AvailableWidth

        public double AvailableWidth
        {
            get => _availableWidth;
            set
            {
                if (_availableWidth != value)
                {
                    _availableWidth = value;
                    RaisePropertyChanged(() => AvailableWidth);
                }
            }
        }

        #endregion

        #region AvailableHeight

        public double AvailableHeight
        {
            get => _availableHeight;
            set
            {
                if (_availableHeight != value)
                {
                    _availableHeight = value;
                    RaisePropertyChanged(() => AvailableHeight);
                }
            }
        }

        #endregion

        #region Scale

        public double Scale
        {
            get => _scale;
            set
            {
                if (_scale != value)
                {
                    _scale = value;
                    RaisePropertyChanged(() => Scale);
                }
            }
        }

        #endregion

        #region ControlSize

        public Size ControlSize
        {
            get => _controlSize;
            set
            {
                if (_controlSize != value)
                {
                    _controlSize = value;
                    RaisePropertyChanged(() => ControlSize);
                }
            }
        }

        #endregion

        #region ZoomMode

        public ZoomModeEnum ZoomMode
        {
            get => _zoomMode;
            set
            {
                if (_zoomMode != value)
                {
                    _zoomMode = value;
                    RaisePropertyChanged(() => ZoomMode);
                }
            }
        }

        #endregion

        #region ZoomPosition

        public Point ZoomPosition
        {
            get => _zoomPosition;
            set
            {
                if (_zoomPosition != value)
                {
                    _zoomPosition = value;
                    RaisePropertyChanged(() => ZoomPosition);
                }
            }
        }

        #endregion

        #region ImageIsVisible

        public bool ImageIsVisible
        {
            get => _imageIsVisible;
            set
            {
                if (_imageIsVisible != value)
                {
                    _imageIsVisible = value;
                    RaisePropertyChanged(() => ImageIsVisible);
                }
            }
        }

        #endregion

        #region Commands

        public DelegateCommand SizeChangedCommand =>
            _sizeChangedCommand ?? (_sizeChangedCommand = new DelegateCommand(SizeChangedCommandExecute));

        public DelegateCommand<MouseButtonEventArgs> MouseLeftButtonDownCommand =>
            _mouseLeftButtonDownCommand ?? (_mouseLeftButtonDownCommand =
                new DelegateCommand<MouseButtonEventArgs>(MouseLeftButtonDownCommandExecute));

        public DelegateCommand<MouseButtonEventArgs> MouseLeftButtonUpCommand =>
            _mouseLeftButtonUpCommand ??
            (_mouseLeftButtonUpCommand = new DelegateCommand<MouseButtonEventArgs>(MouseLeftButtonUpCommandExecute));

        public DelegateCommand<MouseEventArgs> MouseMoveCommand =>
            _mouseMoveCommand ?? (_mouseMoveCommand = new DelegateCommand<MouseEventArgs>(MouseMoveCommandExecute));

        public DelegateCommand<MouseEventArgs> MouseEnterCommand =>
            _mouseEnterCommand ?? (_mouseEnterCommand = new DelegateCommand<MouseEventArgs>(MouseEnterCommandExecute));

        public DelegateCommand<MouseEventArgs> MouseLeaveCommand =>
            _mouseLeaveCommand ?? (_mouseLeaveCommand = new DelegateCommand<MouseEventArgs>(MouseLeaveCommandExecute));

        public DelegateCommand<MouseWheelEventArgs> MouseWheelCommand =>
            _mouseWheelCommand ??
            (_mouseWheelCommand = new DelegateCommand<MouseWheelEventArgs>(MouseWheelCommandExecute));

        public DelegateCommand<ManipulationStartedEventArgs> ManipulationStartedCommand =>
            _manipulationStartedCommand ??
            _manipulationStartedCommand ?? new DelegateCommand<ManipulationStartedEventArgs>(
                ManipulationStartedCommandExecute);

        public DelegateCommand<ManipulationDeltaEventArgs> ManipulationDeltaCommand =>
            _manipulationDeltaCommand ?? (_manipulationDeltaCommand =
                new DelegateCommand<ManipulationDeltaEventArgs>(ManipulationDeltaCommandExecute));

        public DelegateCommand<ManipulationInertiaStartingEventArgs> ManipulationInertiaStartingCommand =>
            _manipulationInertiaStartingCommand ?? (_manipulationInertiaStartingCommand =
                new DelegateCommand<ManipulationInertiaStartingEventArgs>(ManipulationInertiaStartingCommandExecute));

        public DelegateCommand<ManipulationCompletedEventArgs> ManipulationCompletedCommand =>
            _manipulationCompletedCommand ?? (_manipulationCompletedCommand =
                new DelegateCommand<ManipulationCompletedEventArgs>(ManipulationCompletedCommandExecute));

        #endregion

        #endregion

        #region Public

        public void LoadModel()
        {
            _zoomImageModel.LoadModel();
        }

        public void UnloadModel()
        {
            _zoomImageModel.UnloadModel();
        }

        /// <summary>
        /// Loads the zoom model, then starts in the zoom mode the settings ask for, if any.
        /// </summary>
        public void LoadControlSettings(IControlSettings controlSettings)
        {
            // The zoom model is loaded first, then the move model takes the settings.
            // ResetControlSettings undoes both in the same order.
            LoadModel();
            _moveModel.LoadControlSettings(controlSettings);
        }

        public void ResetControlSettings()
        {
            UnloadModel();
            _moveModel.ResetControlSettings();
        }

        /// <summary>
        /// Asks the zoom model to refresh its current values, as SetActualPreviewSize also does
        /// after a new size.
        /// </summary>
        public void SetCurrentValues()
        {
            _zoomImageModel.SetCurrentValues();
        }

        public void SetActualPreviewSize(System.Drawing.Size imageSize)
        {
            // Converts the integer System.Drawing.Size to a WPF Size of doubles, so 4000×3000
            // becomes 4000.0×3000.0. The zoom model is then refreshed so it works from the new
            // size.
            ImagePixelSize = new Size(imageSize.Width, imageSize.Height);
            _zoomImageModel.SetCurrentValues();
        }
        #endregion

        #region Private

        private void Init()
        {
            _zoomImageModel.ZoomModeChanged += OnZoomModeChanged;
            _zoomImageModel.ZoomScaleChanged += OnZoomScaleChanged;
            _zoomImageModel.ZoomPositionChanged += OnZoomPositionChanged;
            // The zoom model pulls the view size through this delegate rather than holding its own
            // copy.
            _zoomImageModel.GetSizeView = OnGetSizeView;
        }
        /// <summary>
        /// Public so PreviewImageViewModel can hand it to its preview model. Width 800 and height
        /// 600 give Size(800, 600); until the view sets them, both are 0.
        /// </summary>
        public Size OnGetSizeView()
        {
            return new Size(AvailableWidth, AvailableHeight);
        }

        private void OnZoomPositionChanged(Point newPosition)
        {
            ZoomPosition = newPosition;
        }

        private void OnZoomScaleChanged(double scale)
        {
            Scale = scale;
        }

        private void OnZoomModeChanged(ZoomModeEnum zoomMode)
        {
            ZoomMode = zoomMode;
        }

        /// <summary>
        /// Passes the current available size to the zoom model each time the view reports a size
        /// change.
        /// </summary>
        private void SizeChangedCommandExecute()
        {
            _zoomImageModel.GridSizeChanged(OnGetSizeView());
        }

        /// <summary>
        /// The cursor is refreshed before the move starts and reads the live button state, so a
        /// movable image shows the closed hand during the drag.
        /// </summary>
        private void MouseLeftButtonDownCommandExecute(MouseButtonEventArgs args)
        {
            UpdateZoomCursor();
            _moveModel.StartMove(ZoomMode, args);
        }

        /// <summary>
        /// After release Mouse.LeftButton is no longer pressed, so the cursor goes back to the open
        /// hand, or to the zoom cursor when the image cannot move.
        /// </summary>
        private void MouseLeftButtonUpCommandExecute(MouseButtonEventArgs args)
        {
            UpdateZoomCursor();
            _moveModel.StopMove(ZoomMode, args);
        }

        /// <summary>
        /// Each move works from the current ZoomPosition, which the zoom model keeps updated
        /// through OnZoomPositionChanged.
        /// </summary>
        private void MouseMoveCommandExecute(MouseEventArgs args)
        {
            UpdateZoomCursor();
            _moveModel.Move(ZoomPosition, args);
        }


        private void MouseEnterCommandExecute(MouseEventArgs args)
        {
        }

        private void MouseLeaveCommandExecute(MouseEventArgs args)
        {
        }

        /// <summary>
        /// Wheel zoom goes straight to the move model and does not refresh the cursor.
        /// </summary>
        private void MouseWheelCommandExecute(MouseWheelEventArgs args)
        {
            _moveModel.ZoomToPoint(args);
        }

        /// <summary>
        /// Marking the start handled stops the routed event from reaching parent elements.
        /// </summary>
        private void ManipulationStartedCommandExecute(ManipulationStartedEventArgs args)
        {
            _moveModel.StartMove(ZoomMode, args);
            args.Handled = true;
        }

        private void ManipulationDeltaCommandExecute(ManipulationDeltaEventArgs args)
        {
            // Deltas with no active manipulator, as raised during inertia after the fingers lift,
            // are ignored. Only live touch reaches HandleManipulation.
            if (!args.Manipulators.Any())
            {
                return;
            }

            _moveModel.HandleManipulation(ZoomPosition, args, false);
        }

        private void ManipulationInertiaStartingCommandExecute(ManipulationInertiaStartingEventArgs args)
        {
            // Sets the decelerations for the inertia of translation and of expansion (pinch). WPF
            // reads them in device-independent units per millisecond squared, so larger values
            // stop the motion sooner.
            args.TranslationBehavior.DesiredDeceleration = 0.00096;
            args.ExpansionBehavior.DesiredDeceleration = 9.600000000000001e-06;
            args.Handled = true;
        }

        private void ManipulationCompletedCommandExecute(ManipulationCompletedEventArgs args)
        {
            // The parameterless StopMove ends a touch move; the mouse path passes ZoomMode and the
            // event instead.
            _moveModel.StopMove();
        }

        /// <summary>
        /// Picks one of three cursors: a closed hand while a movable image is dragged, an open hand
        /// when it can move but the button is up, and the zoom cursor when it cannot move.
        /// </summary>
        private void UpdateZoomCursor()
        {
            if (_zoomImageModel.IsCanMoveImage)
            {
                ZoomCursor = Mouse.LeftButton == MouseButtonState.Pressed
                    ? CursorHelper.Instance.HandClosed
                    : CursorHelper.Instance.HandOpen;
            }
            else
            {
                ZoomCursor = CursorHelper.Instance.Zoom;
            }
        }

        #endregion
    }
}
