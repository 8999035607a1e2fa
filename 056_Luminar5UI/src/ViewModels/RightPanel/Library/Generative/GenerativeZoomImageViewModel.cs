/*
 * Routes input on the generative image view either to panning, handled by GenerativeMoveViewModel,
 * or to painting, handled by the brush view model. The input covers mouse, touch manipulation,
 * wheel and DPI changes. It also copies the zoom model's image state into bindable size, offset
 * and scale properties. LoadControlSettings subscribes to the zoom model and loads the sub-models,
 * ImageLoaded marks the image ready, and ResetControlSettings reverses the loading. Holding Space
 * chooses panning. Pressing Space during a brush stroke sets a flag, so the next mouse move ends
 * the stroke and starts a move. Most input handlers also raise a change on DynamicCursor so the
 * cursor is fetched again.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Common.Core.Interfaces;
using Common.Core.Interfaces.ImageView;
using Common.Core.Models.Image;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces.Cursors;
using Common.MVVM;
using Luminar5.UI.Models.RightPanel.Generative;
using Prism.Commands;
using Prism.Events;

namespace Luminar5.UI.ViewModels.RightPanel.Library.Generative
{
    public class GenerativeZoomImageViewModel : ObservableItem
    {
        /// <summary>
        /// The cursor provider is given this view model; DynamicCursor asks it for the current
        /// cursor.
        /// </summary>
        private readonly GenerativeCursorProvider _cursorsProvider;
        private readonly GenerativeZoomImageModel _zoomImageModel;
        private readonly GenerativeMoveViewModel _moveViewModel;
        private readonly IGenerativeBrushViewModel _brushViewModel;

        private double _partImageActualWidth;
        private double _partImageActualHeight;
        private double _availableWidth;
        private double _availableHeight;
        private bool _isZoomImagesVisible;
        private SolidColorBrush _backgroundColor;
        private Size _controlSize;
        private Size _imageActualSize;
        private Point _imageOffset;
        private ImageStateInfo _imageStateInfo;
        private ZoomModeEnum _zoomMode;
        private double _scale;
        private Size _imageMarginSize;
        /// <summary>
        /// Set when Space goes down while the left button is held; the next mouse move reads and
        /// clears it to switch from painting to panning.
        /// </summary>
        private bool _forceStartMove;
        private bool _firstBrushStroke;
        /// <summary>
        /// True between a left-button press and release that passed the null-state guard; combined
        /// with Space, it decides whether a mouse move pans or paints.
        /// </summary>
        private bool _isMousePressed;

        private DelegateCommand<MouseButtonEventArgs> _mouseLeftButtonDownCommand;
        private DelegateCommand<MouseButtonEventArgs> _mouseLeftButtonUpCommand;
        private DelegateCommand<MouseEventArgs> _mouseMoveCommand;
        private DelegateCommand<MouseEventArgs> _mouseEnterCommand;
        private DelegateCommand<MouseEventArgs> _mouseLeaveCommand;
        private DelegateCommand<MouseWheelEventArgs> _mouseWheelCommand;
        private DelegateCommand<DpiChangedEventArgs> _dpiChangedCommand; // Для смены DPI

        private DelegateCommand _parentGridSizeChangedCommand;
        private DelegateCommand<ManipulationStartedEventArgs> _manipulationStartedCommand;
        private DelegateCommand<ManipulationDeltaEventArgs> _manipulationDeltaCommand;
        private DelegateCommand<ManipulationInertiaStartingEventArgs> _manipulationInertiaStartingCommand;
        private DelegateCommand<ManipulationCompletedEventArgs> _manipulationCompletedCommand;

        public GenerativeZoomImageViewModel(IGenerativeRenderManager renderManager, IEventAggregator eventAggregator, IGenerativeBrushViewModel brushViewModel)
        {
            // The move and zoom models are built on the same render manager, and the brush view
            // model is injected.
            _moveViewModel = new GenerativeMoveViewModel(renderManager);
            _zoomImageModel = new GenerativeZoomImageModel(renderManager, eventAggregator);
            _cursorsProvider = new GenerativeCursorProvider(this);
            _brushViewModel = brushViewModel;
        }

        public event Action<Size> PartImageSizeChanged;
        /// <summary>
        /// Keyboard state is read on every access, not cached, so each check sees whether Space is
        /// down at that moment.
        /// </summary>
        private static bool IsSpacePressed => Keyboard.IsKeyDown(Key.Space);
        public IDynamicCursor DynamicCursor => _cursorsProvider.GetCurrentCursor();
        /// <summary>
        /// True while a move is running, or when Space is held outside FitPage mode. Example: Space
        /// held in FitPage with no move running gives false.
        /// </summary>
        public bool IsCanMove => _moveViewModel.IsImageMoving || (IsSpacePressed && ImageStateInfo.ZoomMode != ZoomModeEnum.FitPage);
        /// <summary>
        /// Cleared by LoadControlSettings and ResetControlSettings; only ImageLoaded sets it.
        /// </summary>
        public bool IsImageLoaded { get; private set; }

        #region Свойства
        /// <summary>
        /// The last non-null state from the zoom model; the mouse handlers do nothing while it is
        /// null.
        /// </summary>
        public ImageStateInfo ImageStateInfo
        {
            get => _imageStateInfo;
            set => SetProperty(ref _imageStateInfo, value);
        }

        public Size ControlSize
        {
            get => _controlSize;
            set => SetProperty(ref _controlSize, value);
        }

        public Size ImageActualSize
        {
            get => _imageActualSize;
            set => SetProperty(ref _imageActualSize, value);
        }

        public Point ImageOffset
        {
            get => _imageOffset;
            set => SetProperty(ref _imageOffset, value);
        }

        public double Scale
        {
            get => _scale;
            set => SetProperty(ref _scale, value);
        }

        public ZoomModeEnum ZoomMode
        {
            get => _zoomMode;
            set => SetProperty(ref _zoomMode, value);
        }

        public bool IsZoomImagesVisible
        {
            get => _isZoomImagesVisible;
            set => SetProperty(ref _isZoomImagesVisible, value);
        }

        public SolidColorBrush BackgroundColor
        {
            get => _backgroundColor;
            set => SetProperty(ref _backgroundColor, value);
        }

        public Size ImageMarginSize
        {
            get => _imageMarginSize;
            set => SetProperty(ref _imageMarginSize, value);
        }

        public double PartImageActualWidth
        {
            get => _partImageActualWidth;
            set => SetProperty(ref _partImageActualWidth, value);
        }

        public double PartImageActualHeight
        {
            get => _partImageActualHeight;
            set => SetProperty(ref _partImageActualHeight, value);
        }

        public double AvailableWidth
        {
            get => _availableWidth;
            set => SetProperty(ref _availableWidth, value);
        }

        public double AvailableHeight
        {
            get => _availableHeight;
            set => SetProperty(ref _availableHeight, value);
        }

        #endregion

        #region Команды

        /// <summary>
        /// Each command is created on first access and then reused, so bindings always get the same
        /// instance.
        /// </summary>
        public DelegateCommand ParentGridSizeChangedCommand => _parentGridSizeChangedCommand ?? (_parentGridSizeChangedCommand = new DelegateCommand(ParentGridSizeChangedCommandExecute));

        public DelegateCommand<MouseButtonEventArgs> MouseLeftButtonDownCommand => _mouseLeftButtonDownCommand ?? (_mouseLeftButtonDownCommand = new DelegateCommand<MouseButtonEventArgs>(MouseLeftButtonDownCommandExecute));
        public DelegateCommand<DpiChangedEventArgs> DpiChangedCommand => _dpiChangedCommand ?? (_dpiChangedCommand = new DelegateCommand<DpiChangedEventArgs>(DpiChangedCommandExecute));

        public DelegateCommand<MouseButtonEventArgs> MouseLeftButtonUpCommand => _mouseLeftButtonUpCommand ?? (_mouseLeftButtonUpCommand = new DelegateCommand<MouseButtonEventArgs>(MouseLeftButtonUpCommandExecute));
        public DelegateCommand<MouseEventArgs> MouseMoveCommand => _mouseMoveCommand ?? (_mouseMoveCommand = new DelegateCommand<MouseEventArgs>(MouseMoveCommandExecute));
        public DelegateCommand<MouseEventArgs> MouseEnterCommand => _mouseEnterCommand ?? (_mouseEnterCommand = new DelegateCommand<MouseEventArgs>(MouseEnterCommandExecute));
        public DelegateCommand<MouseEventArgs> MouseLeaveCommand => _mouseLeaveCommand ?? (_mouseLeaveCommand = new DelegateCommand<MouseEventArgs>(MouseLeaveCommandExecute));
        public DelegateCommand<MouseWheelEventArgs> MouseWheelCommand => _mouseWheelCommand ?? (_mouseWheelCommand = new DelegateCommand<MouseWheelEventArgs>(MouseWheelCommandExecute));

        public DelegateCommand<ManipulationDeltaEventArgs> ManipulationDeltaCommand => _manipulationDeltaCommand ?? (_manipulationDeltaCommand = new DelegateCommand<ManipulationDeltaEventArgs>(OnManipulationDeltaChanged));
        public DelegateCommand<ManipulationInertiaStartingEventArgs> ManipulationInertiaStartingCommand => _manipulationInertiaStartingCommand ?? (_manipulationInertiaStartingCommand = new DelegateCommand<ManipulationInertiaStartingEventArgs>(OnManipulationInertiaStarting));

        public DelegateCommand<ManipulationStartedEventArgs> ManipulationStartedCommand => _manipulationStartedCommand ?? (_manipulationStartedCommand = new DelegateCommand<ManipulationStartedEventArgs>(OnManipulationStarted));

        public DelegateCommand<ManipulationCompletedEventArgs> ManipulationCompletedCommand => _manipulationCompletedCommand ?? (_manipulationCompletedCommand = new DelegateCommand<ManipulationCompletedEventArgs>(OnManipulationCompleted));

        #endregion

        #region Public methods

        /// <summary>
        /// The zoom model is subscribed before LoadModel, so state events it raises while loading
        /// reach the handlers. controlSettings must not be null, because its Cursor is read.
        /// </summary>
        public void LoadControlSettings(IControlSettings controlSettings)
        {
            IsImageLoaded = false;
            Subscribe();
            _zoomImageModel?.LoadModel();
            _moveViewModel.LoadControlSettings();
            _brushViewModel.LoadControlSettings(controlSettings);
            _cursorsProvider.SetCurrentModeCursor(controlSettings.Cursor);
        }

        /// <summary>
        /// Called once the image is shown; it only sets the flag and refreshes the cursor.
        /// </summary>
        public void ImageLoaded()
        {
            IsImageLoaded = true;
            UpdateCursor();
        }

        /// <summary>
        /// Reverses LoadControlSettings: it drops the event handlers and the size callback, then
        /// resets the zoom, move and brush models.
        /// </summary>
        public void ResetControlSettings()
        {
            IsImageLoaded = false;
            Unsubscribe();
            _zoomImageModel?.UnloadModel();
            _moveViewModel.ResetControlSettings();
            _brushViewModel.ResetControlSettings();
        }

        /// <summary>
        /// The available size comes from AvailableWidth and AvailableHeight, which the view sets.
        /// </summary>
        public Size GetAvailableImageSize()
        {
            return OnGetSizeView();
        }

        /// <summary>
        /// Any key press only makes the cursor be read again, for example to show the pan cursor
        /// when Space goes down.
        /// </summary>
        public void KeyDownCommand(KeyEventArgs args)
        {
            UpdateCursor();
        }

        #endregion

        private void Subscribe()
        {
            _zoomImageModel.ImageStateInfoChanged += OnImageStateInfoChanged;
            // GetSizeView is a callback slot, not an event, so it is assigned here and set to null
            // in Unsubscribe.
            _zoomImageModel.GetSizeView = OnGetSizeView;
            _zoomImageModel.SpacePressedChanged += OnSpacePressedChanged;
            _zoomImageModel.VisibilityChange += OnVisibilityChange;
        }

        private void Unsubscribe()
        {
            _zoomImageModel.ImageStateInfoChanged -= OnImageStateInfoChanged;
            _zoomImageModel.SpacePressedChanged -= OnSpacePressedChanged;
            _zoomImageModel.GetSizeView = null;
            _zoomImageModel.VisibilityChange -= OnVisibilityChange;
        }

        private void OnVisibilityChange(bool isVisible)
        {
            IsZoomImagesVisible = isVisible;
        }

        /// <summary>
        /// A null state is ignored, so the last known values stay. Sizes and offsets are converted
        /// from image pixels to view units as pixel times Scale divided by DpiScale. Example: width
        /// 4000 at Scale 0.25 and DpiScale 1.25 gives 800.
        /// </summary>
        private void OnImageStateInfoChanged(ImageStateInfo imageStateInfo)
        {
            if (imageStateInfo != null)
            {
                ImageStateInfo = imageStateInfo;
                Scale = imageStateInfo.Scale;
                ZoomMode = imageStateInfo.ZoomMode;
                // ControlSize follows the grid size reported in the image state.
                SetImagesGridSizeChanged(imageStateInfo.ImagesGridSize);
                ImageActualSize = new Size(imageStateInfo.ImagePixelSize.Width * imageStateInfo.Scale / imageStateInfo.DpiScale, imageStateInfo.ImagePixelSize.Height * imageStateInfo.Scale / imageStateInfo.DpiScale);
                ImageOffset = new Point(imageStateInfo.Position.X * imageStateInfo.Scale / imageStateInfo.DpiScale, imageStateInfo.Position.Y * imageStateInfo.Scale / imageStateInfo.DpiScale);
            }
        }

        private void OnSpacePressedChanged()
        {
            // The cursor is refreshed first, so it reflects the new Space state even when no drag
            // is in progress.
            UpdateCursor();

            //  Если Space был нажат при закраске кисточкой, то переключаемся на текущий курсор jog 
            if (IsSpacePressed && _isMousePressed)
            {
                _forceStartMove = true;
            }
        }

        private void UpdateCursor()
        {
            RaisePropertyChanged(nameof(DynamicCursor));
        }

        /// <summary>
        /// A press with Space held starts a move and raises the zoom model's visibility change;
        /// without Space it starts a brush stroke.
        /// </summary>
        private void MouseLeftButtonDownCommandExecute(MouseButtonEventArgs args)
        {
            if (ImageStateInfo == null)
            {
                return;
            }

            _isMousePressed = true;
            if (IsSpacePressed)
            {
                _moveViewModel.StartMove(ImageStateInfo.ZoomMode, args);
                _zoomImageModel.RaiseVisibilityChange();
            }
            else
            {
                _brushViewModel.StartBrush(ImageStateInfo.ZoomMode, args);
            }

            UpdateCursor();
        }

        /// <summary>
        /// The release goes to the move when Space is held or a move is in progress, otherwise to
        /// the brush.
        /// </summary>
        private void MouseLeftButtonUpCommandExecute(MouseButtonEventArgs args)
        {
            if (ImageStateInfo == null)
            {
                return;
            }

            _isMousePressed = false;
            UpdateCursor();
            // A release also goes to the move while one is running, so a drag ends correctly even
            // if Space was let go first.
            if (IsSpacePressed || _moveViewModel.IsImageMoving)
            {
                _moveViewModel.StopMove(ImageStateInfo.ZoomMode, args);
            }
            else
            {
                _brushViewModel.StopBrush(ImageStateInfo.ZoomMode, args);
            }
        }

        private void MouseMoveCommandExecute(MouseEventArgs args)
        {
            // The cursor is refreshed before the null-state guard, so it updates even before any
            // image state exists.
            UpdateCursor();

            if (ImageStateInfo == null)
            {
                return;
            }

            if (_forceStartMove)
            {
                _forceStartMove = false;
                // StartMove takes button event args, so a left-button-down event is built from the
                // move event's device, timestamp and source.
                var newArgs = new MouseButtonEventArgs(args.MouseDevice, args.Timestamp, MouseButton.Left)
                {
                    RoutedEvent = UIElement.MouseLeftButtonDownEvent,
                    Source = args.Source
                };
                // The stroke is stopped before the move starts, so only one of the two is active
                // when the mouse moves on.
                _brushViewModel.StopBrush(ZoomMode, newArgs); // преждевременно останавливаем рисование
                _moveViewModel.StartMove(ZoomMode, newArgs);
            }

            // Space plus a held button pans; every other move goes to the brush, including
            // hovering with no button down.
            if (IsSpacePressed && _isMousePressed)
            {
                _moveViewModel.Move(ImageStateInfo.Position, args);
            }
            else
            {
                _brushViewModel.MoveMouse(ImageStateInfo.Position, args);
            }
        }

        private void MouseEnterCommandExecute(MouseEventArgs args)
        {
            // Enter and leave go only to the brush, and only once an image state exists.
            if (ImageStateInfo != null)
            {
                _brushViewModel.Enter(ImageStateInfo.Position, args);
            }
        }

        private void DpiChangedCommandExecute(DpiChangedEventArgs arg)
        {
            // Only the horizontal DPI of the new setting is passed to the zoom model.
            _zoomImageModel.DpiChanged(arg.NewDpi.PixelsPerInchX);
        }

        private void MouseLeaveCommandExecute(MouseEventArgs args)
        {
            if (ImageStateInfo != null)
            {
                _brushViewModel.Leave(ImageStateInfo.Position, args);
            }
        }

        private void MouseWheelCommandExecute(MouseWheelEventArgs args)
        {
            // The wheel zooms around the pointer only when neither Shift key is down; with Shift
            // held, this handler does nothing.
            if (Keyboard.IsKeyUp(Key.LeftShift) && Keyboard.IsKeyUp(Key.RightShift))
            {
                _moveViewModel.ZoomToPoint(args);
            }
        }

        /// <summary>
        /// ControlSize is assigned only when the grid size really differs from the current value.
        /// </summary>
        private void SetImagesGridSizeChanged(Size size)
        {
            if (ControlSize == size)
            {
                return;
            }

            ControlSize = size;
        }

        private void ParentGridSizeChangedCommandExecute()
        {
            // The zoom model gets the current available size from the view.
            _zoomImageModel.SetParentGridSize(OnGetSizeView());
        }

        private Size OnGetSizeView() => new Size(AvailableWidth, AvailableHeight);

        #region Manipulation commands

        private void OnManipulationStarted(ManipulationStartedEventArgs args)
        {
            UpdateCursor();
            _brushViewModel.HandleManipulationStarted(args);
        }

        /// <summary>
        /// Deltas with no manipulators, or before any image state exists, are ignored.
        /// </summary>
        private void OnManipulationDeltaChanged(ManipulationDeltaEventArgs args)
        {
            if (!args.Manipulators.Any() || ImageStateInfo == null)
            {
                return;
            }

            UpdateCursor();

            // Обработка для первого касания
            _moveViewModel.HandleManipulation(ImageStateInfo.Position, args, false);

            // Обработка для второго касания (при наличии)
            if (args.Manipulators.Count() > 1)
            {
                _moveViewModel.HandleManipulation(ImageStateInfo.Position, args, true);
                return;
            }

            //  При смене тулза, после стопа отрисовки - эта операция доп к первому касанию приводила в 100% случаев к закрашиванию пикселя
            if (_firstBrushStroke)
            {
                _firstBrushStroke = false;
                return;
            }

            //  Отрисовка инструментом в районе касания
            _brushViewModel.HandleManipulation(ImageStateInfo.Position, args);
        }

        private void OnManipulationInertiaStarting(ManipulationInertiaStartingEventArgs args)
        {
            // WPF measures DesiredDeceleration in device-independent units per millisecond
            // squared. The expansion rate is one hundredth of the translation rate, so pinch zoom
            // keeps its momentum longer than a pan does.
            args.TranslationBehavior.DesiredDeceleration = 0.00096;
            args.ExpansionBehavior.DesiredDeceleration = 0.0000096;
            args.Handled = true;
        }

        private void OnManipulationCompleted(ManipulationCompletedEventArgs args)
        {
            if (ImageStateInfo != null)
            {
                // Completing a manipulation ends both the brush stroke and any move, whichever was
                // active.
                _brushViewModel.StopBrush(ImageStateInfo.ZoomMode, args);
                _moveViewModel.StopMove();
            }
        }

        #endregion
    }
}
