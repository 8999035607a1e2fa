/*
 * Drives the clone-stamp tool's view state. The user picks a source (clone) point, the first
 * stroke fixes the destination (stamp) point, strokes go to the model, and an on-screen cursor
 * marks the matching source location. Drawing callbacks handed to the image view by
 * CreateControlSettings feed OnStartDraw, OnDrawing, OnStopDraw and OnMoving, which update the
 * _initialClonePoint/_initialStampPoint pair and call the model. Holding Alt enters an alternate
 * mode that awaits a TaskCompletionSource until a click picks a new source or Alt is released to
 * restore the old points. OnNavigateToAsync makes the event subscriptions and OnNavigateFromAsync
 * removes them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Common.Cursors.DynamicCursors;
using Common.ImageView.Models;
using Common.Cursors.Instruments.CloneStamp;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces.Cursors;
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.Interfaces.ImageView;
using Common.Core.Models.Zoom.Points;
using Common.Infrastructure.Logics;
using static Common.Infrastructure.Logics.EventContainer;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Interfaces.Loggers;
using Common.MVVM;
using Common.MVVM.Helper;
using Common.UI.Events.KeyDownEvents;
using Common.UI.ImagesGrid;
using Luminar5.UI.Models.Modes.CloneStamp;
using Prism.Commands;
using Prism.Events;
using System.Threading.Tasks;
using Luminar5.UI.ViewModels.RightPanel.Instruments.CloneStamp;

namespace Luminar5.UI.ViewModels.Modes;

public class L5CloneStampViewModel : ObservableItem, INavigateAwareAsync
{
    private const string InstrumentName = "Clone";
    private readonly IEventAggregator _eventAggregator;
    private readonly IRenderManager _renderManager;
    private readonly IBrushStateReporter _brushStateReporter;
    private readonly L5CloneStampModel _model;

    /// <summary>
    /// Pending while the alternate (Alt) mode is active. OnStopDraw completes it with the clicked
    /// image point, while Alt release or re-entry completes it with default; either way
    /// EnterAlternateModeCommandExecute resumes.
    /// </summary>
    private TaskCompletionSource<ImagePoint>? _altModeTaskSource;

    /// <summary>
    /// Set on the first scale change and cleared by OnImageDataChanged. While it is set, OnMoving
    /// requests no stamp previews, so previews wait until new image data arrives.
    /// </summary>
    private bool _isWaitZoomRender = false;
    private bool _isMouseLeaveImage = false;

    private Size _controlSize;
    /// <summary>
    /// Pixel position of the round cursor that marks the source location, derived from image points
    /// through the model.
    /// </summary>
    private Point _clonePoint;

    /// <summary>
    /// Source and destination points in image coordinates. Default means not set, which is what
    /// IsClonePointSet and IsStampPointSet test.
    /// </summary>
    private ImagePoint _initialClonePoint;
    private ImagePoint _initialStampPoint;
    /// <summary>
    /// Last pointer position, taken from OnMoving or from the end of a stroke; previews are redrawn
    /// here after a zoom or after leaving alternate mode.
    /// </summary>
    private ImagePoint _lastMousePoint;
    /// <summary>
    /// Last point passed to StartDraw or Drawing. StopDraw receives no point, so OnStopDraw gets
    /// this one.
    /// </summary>
    private ImagePoint _lastDrawnPoint;
    private readonly IImageViewModel _imageViewModel;
    private DelegateCommand<MouseWheelEventArgs> _mouseWheelCommand;
    private DelegateCommand _rightMouseButtonClickCommand;
    private DelegateCommand _enterAlternateModeCommand;
    private DelegateCommand _exitAlternateModeCommand;

    public ICommand RightMouseButtonClickCommand => _rightMouseButtonClickCommand
                                                    ??= new DelegateCommand(ShowBrushSettings,
                                                        CanExecuteShowBrushSettings);

    public DelegateCommand EnterAlternateModeCommand => _enterAlternateModeCommand
                                                        ??= new DelegateCommand(EnterAlternateModeCommandExecute);

    public DelegateCommand ExitAlternateModeCommand =>
        _exitAlternateModeCommand ??= new DelegateCommand(ExitAlternateModeCommandExecute);

    public ICommand MouseWheelCommand => _mouseWheelCommand
                                         ??= new DelegateCommand<MouseWheelEventArgs>(ChangeBrushSize);

    public CloneStampControlsViewModel CloneStampControlsViewModel { get; }

    public bool IsClonePointSet => _initialClonePoint != default;

    private bool IsStampPointSet => _initialStampPoint != default;

    private IPerformanceLogger _logger;

    private bool _isHidden;

    public bool IsHidden
    {
        get => _isHidden;
        private set => SetProperty(ref _isHidden, value);
    }

    public Point ClonePoint
    {
        get => _clonePoint;
        private set => SetProperty(ref _clonePoint, value);
    }

    /// <summary>
    /// Compares the clone point converted with ToPoint against the default Point, so it turns false
    /// once a source is chosen.
    /// </summary>
    public bool IsShowInstruction => _initialClonePoint.ToPoint() == default;

    public Size ControlSize
    {
        get => _controlSize;
        private set => SetProperty(ref _controlSize, value);
    }

    public IImageView ImageView { get; }

    public L5CloneStampViewModel(
        IRenderManager renderManager,
        L5CloneStampModel model,
        CloneStampControlsViewModel cloneStampControlsViewModel,
        IImageView imageView,
        IBrushStateReporter brushStateReporter)
    {
        ImageView = imageView.OrThrowIfNull(nameof(imageView));
        _imageViewModel = imageView.ViewModel;

        _model = model.OrThrowIfNull(nameof(model));

        CloneStampControlsViewModel =
            cloneStampControlsViewModel.OrThrowIfNull(nameof(cloneStampControlsViewModel));

        _renderManager = renderManager;

        _brushStateReporter = brushStateReporter;

        _eventAggregator = EventContainer.EventInstance.EventAggregator;

        Init();
    }

    private void Init()
    {
        _logger = LoggersFactory.CreatePerformanceLogger();
        // The mask overlay starts hidden and OnDrawing shows it once a stroke is painted.
        _imageViewModel.IsMaskVisible = false;
        _model.ImagesGridSizeChanged += OnImagesGridSizeChanged;
        _model.EditReseted += OnEditReseted;
    }

    private void ExitAlternateModeByKeyPress(KeyEventArgs args)
    {
        args.Handled = true;
        ExitAlternateModeCommandExecute();
    }

    private void EnterAlternateModeByKeyPress(KeyEventArgs args)
    {
        args.Handled = true;
        EnterAlternateModeCommandExecute();
    }
    
    private void ShowBrushSettings()
    {
        // Opens the brush settings expander at the pointer by switching its popup placement to
        // MousePoint; the previous placement is put back when the expander collapses.
        if (Application.Current.MainWindow.FindChild("Expander_BrushSettings") is Expander expander)
        {
            if (expander.FindChild("PART_Popup") is Popup partPopup)
            {
                var currentPlaceMode = partPopup.Placement;

                partPopup.Placement = PlacementMode.MousePoint;
                expander.IsExpanded = true;
                expander.Collapsed += (sender, e) => { partPopup.Placement = currentPlaceMode; };
            }
        }
    }

    /// <summary>
    /// Runs only when a source point is set. Any earlier pending wait is completed with default
    /// first, then the current model points are saved and the UI is cleared so a new source can be
    /// clicked. The await ends in one of two ways: OnStopDraw supplies a picked point, which
    /// replaces both model points, or Alt is released (default), which restores the saved source,
    /// the stamp if there was one, and the previews at the last pointer position.
    /// </summary>
    private async void EnterAlternateModeCommandExecute()
    {
        if (IsClonePointSet)
        {
            _altModeTaskSource?.TrySetResult(default);

            _altModeTaskSource = new TaskCompletionSource<ImagePoint>();

            IsHidden = false;

            // Captured before ResetCurrentUIState so they can be restored when the mode ends
            // without a pick.
            var clonePoint = _model.ClonePoint;
            var stampPoint = _model.StampPoint;
            ResetCurrentUIState();
            var pipettePoint = await _altModeTaskSource.Task.KeepContext();

            // A default result means no point was picked; ExitAlternateModeCommandExecute and
            // re-entering the mode both send it.
            if (pipettePoint != default)
            {
                _model.ResetCloneStampPoints();
                SetInitialClonePoint(pipettePoint);
            }
            else
            {
                SetInitialClonePoint(clonePoint);

                if (stampPoint != default)
                {
                    SetInitialStampPoint(stampPoint);
                }

                if (IsStampPointSet)
                {
                    PreviewClonePointPlacement(_lastMousePoint);
                }

                PreviewStamp(_lastMousePoint);
            }
        }
    }

    /// <summary>
    /// While Space is held the cursor stays hidden and SetCursorClonePoint leaves IsHidden alone.
    /// On release, if no stamp point is fixed yet, the cursor returns to the source point before it
    /// is shown.
    /// </summary>
    private void OnSpaceKeyPressed(bool isPressed)
    {
        _isSpacePressed = isPressed;

        if (isPressed)
        {
            IsHidden = true;
        }
        else
        {
            if (!IsStampPointSet)
            {
                SetCursorClonePoint(_model.ImagePointToPixelPoint(_initialClonePoint));
            }

            IsHidden = false;
        }
    }

    /// <summary>
    /// Cancels the model preview, clears both UI points without touching the model's points, and
    /// puts the cursor under the last pointer position.
    /// </summary>
    private void ResetCurrentUIState()
    {
        _model.CancelPreview();
        SetUIClonePoint(default);
        SetUIStampPoint(default);
        SetCursorClonePoint(_model.ImagePointToPixelPoint(_lastMousePoint));
    }

    private void ExitAlternateModeCommandExecute()
    {
        _altModeTaskSource?.TrySetResult(default);
    }

    /// <summary>
    /// Only the first scale change while no wait is pending cancels the preview and starts waiting;
    /// later ones just refresh brush settings. Without a stamp point the cursor is recomputed from
    /// the source point, since its pixel position depends on the scale.
    /// </summary>
    private void OnScaleChanged(double scale)
    {
        if (!_isWaitZoomRender)
        {
            _model.CancelPreview();
            _isWaitZoomRender = true;
        }

        CloneStampControlsViewModel.UpdateBrushSettings();

        if (!IsStampPointSet)
        {
            SetCursorClonePoint(_model.ImagePointToPixelPoint(_initialClonePoint));
        }
    }

    private void OnImagesGridSizeChanged(Size size)
    {
        if (ControlSize == size)
        {
            return;
        }

        ControlSize = size;
    }

    /// <summary>
    /// Ends the zoom wait. The stamp preview is redrawn at the last pointer position only if a
    /// source exists, the pointer is over the image and a wait was pending. ClonePoint is raised
    /// again so bindings re-read the cursor position.
    /// </summary>
    private void OnImageDataChanged()
    {
        if (IsClonePointSet && !_isMouseLeaveImage && _isWaitZoomRender)
        {
            PreviewStamp(_lastMousePoint);
        }

        _isWaitZoomRender = false;
        RaisePropertyChanged(nameof(ClonePoint));
    }

    /// <summary>
    /// Ignored without a source point, in alternate mode, or outside the image. The first accepted
    /// stroke after picking a source fixes the stamp point at its start, so the source-to-stamp
    /// offset stays the same for later strokes until the points are reset.
    /// </summary>
    private void OnStartDraw(ImagePoint imagePoint)
    {
        var isAltModeOrOutsideImage = GetIsAltMode() || GetIsPointOutsideImage(imagePoint);

        if (!IsClonePointSet || isAltModeOrOutsideImage)
        {
            return;
        }

        if (!IsStampPointSet)
        {
            SetInitialStampPoint(imagePoint);
        }

        _model.StartStroke();
        _model.Stroke(imagePoint);
        PreviewClonePointPlacement(imagePoint);
    }

    private bool GetIsAltMode()
    {
        return _altModeTaskSource != null && _altModeTaskSource.Task.IsCompleted is false;
    }

    private static bool GetIsPointOutsideImage(ImagePoint imagePoint)
    {
        // Image points are normalized, with 0 to 1 on each axis inside the image, so (1.2, 0.5) or
        // (0.3, -0.01) counts as outside.
        return imagePoint.X is < 0 or > 1 || imagePoint.Y is < 0 or > 1;
    }

    /// <summary>
    /// Strokes only when both points are set, which OnStartDraw ensures for any stroke it accepted.
    /// </summary>
    private void OnDrawing(ImagePoint imagePoint)
    {
        _imageViewModel.IsMaskVisible = true;

        if (IsClonePointSet && IsStampPointSet)
        {
            _model.Stroke(imagePoint);
            PreviewClonePointPlacement(imagePoint);
        }
    }

    /// <summary>
    /// The control passes a one-element array holding the last drawn point. In alternate mode that
    /// point completes the pending wait as the new source. Otherwise it becomes the source if none
    /// is set, or the current stroke is ended.
    /// </summary>
    private void OnStopDraw(IReadOnlyCollection<ImagePoint> imagePoints)
    {
        if (imagePoints.Count == 0)
        {
            return;
        }

        var lastImagePoint = imagePoints.Last();

        if (GetIsAltMode())
        {
            _altModeTaskSource.TrySetResult(lastImagePoint);
        }
        else
        {
            if (!IsClonePointSet)
            {
                SetInitialClonePoint(lastImagePoint);
            }
            else
            {
                _lastMousePoint = lastImagePoint;
                _model.StopStroke();
            }
        }
    }

    /// <summary>
    /// Sets the source in the model and the UI, then previews the stamp at the source point itself.
    /// </summary>
    private void SetInitialClonePoint(ImagePoint point)
    {
        _model.SetClonePoint(point);
        SetUIClonePoint(point);
        _model.PreviewStamp(point);
    }

    private void SetInitialStampPoint(ImagePoint point)
    {
        SetUIStampPoint(point);
        _model.SetStampPoint(point);
    }

    private void SetUIClonePoint(ImagePoint point)
    {
        SetCursorClonePoint(_model.ImagePointToPixelPoint(point));
        _initialClonePoint = point;
        // The round cursor is enabled only while a source is set, so passing default disables it.
        CloneStampControlsViewModel.RoundCursor.SetEnabled(IsClonePointSet);

        RaisePropertyChanged(nameof(IsShowInstruction));
        RaisePropertyChanged(nameof(IsClonePointSet));
    }

    private void SetUIStampPoint(ImagePoint point)
    {
        _initialStampPoint = point;
    }

    /// <summary>
    /// With a source set, the stamp preview follows the pointer unless a zoom render is pending.
    /// With both points set, the cursor tracks the pointer shifted by the offset. With no source,
    /// both points are the same default, the offset is zero and the cursor sits on the pointer.
    /// With only a source, the cursor stays on the source point.
    /// </summary>
    private void OnMoving(ImagePoint imagePoint)
    {
        _isMouseLeaveImage = false;
        _lastMousePoint = imagePoint;

        if (IsClonePointSet && !_isWaitZoomRender)
        {
            PreviewStamp(imagePoint);
        }

        if ((IsClonePointSet && IsStampPointSet) || !IsClonePointSet)
        {
            PreviewClonePointPlacement(imagePoint);
        }
    }

    private void PreviewStamp(ImagePoint point)
    {
        _model.PreviewStamp(point);
    }

    /// <summary>
    /// Places the cursor at the pointer shifted by source minus stamp, in pixels. For example,
    /// source (100, 50), stamp (300, 80) and pointer (320, 100) give (320 - 200, 100 - 30) = (120,
    /// 70).
    /// </summary>
    private void PreviewClonePointPlacement(ImagePoint mouseImagePoint)
    {
        var clonePointPixels = _model.ImagePointToPixelPoint(_initialClonePoint);
        var stampPointPixels = _model.ImagePointToPixelPoint(_initialStampPoint);
        var mousePointPixels = _model.ImagePointToPixelPoint(mouseImagePoint);
        SetCursorClonePoint(mousePointPixels + (clonePointPixels - stampPointPixels));
    }

    /// <summary>
    /// Hides the cursor when it falls outside the image rectangle, except while Space is held, when
    /// OnSpaceKeyPressed sets IsHidden instead.
    /// </summary>
    private void SetCursorClonePoint(Point point)
    {
        ClonePoint = point;
        if (_isSpacePressed is false)
        {
            IsHidden = !_model.IsPointInImageRect(point);
        }
    }

    /// <summary>
    /// Each drawing callback records its point in _lastDrawnPoint, which StopDraw then reports.
    /// </summary>
    private IControlSettings CreateControlSettings()
    {
        return new ControlSettings(CloneStampControlsViewModel.RoundCursor)
        {
            ControlType = NavigationToViewEnum.CloneStampTool,
            IsCanQuickCompare = true,
            IsCanSplitCompare = false,
            StartDraw = point => OnStartDraw(_lastDrawnPoint = point),
            StopDraw = () => OnStopDraw(new[] { _lastDrawnPoint }),
            Drawing = point => OnDrawing(_lastDrawnPoint = point),
            Moving = point => OnMoving(point)
        };
    }

    /// <summary>
    /// Resizes the brush only while Shift is held. The wheel delta is divided by 10 with integer
    /// division, so a delta of 120 gives 12 and -120 gives -12.
    /// </summary>
    private void ChangeBrushSize(MouseWheelEventArgs mouseWheelEventArgs)
    {
        if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
        {
            CloneStampControlsViewModel.ChangeBrushSize(mouseWheelEventArgs.Delta / 10);
        }
    }

    /// <summary>
    /// Marks the pointer as outside so OnImageDataChanged won't redraw the preview. The cursor is
    /// hidden only when no source is set.
    /// </summary>
    private void OnMouseLeave()
    {
        _isMouseLeaveImage = true;
        _model.CancelPreview();

        if (!IsClonePointSet)
        {
            IsHidden = true;
        }
    }
    private bool _isSpacePressed;
    /// <summary>
    /// Clears both points and disables the cursor before loading control settings. The image-data
    /// and mouse-leave handlers are hooked only after the model finishes navigating, so they don't
    /// run during that step.
    /// </summary>
    public async Task OnNavigateToAsync()
    {
        _logger.WriteLogStart(InstrumentName + " Launch");

        SetUIClonePoint(default);
        SetUIStampPoint(default);
        _imageViewModel.LoadControlSettings(CreateControlSettings());

        await _model.OnNavigateToAsync();

        _model.ImageDataChanged += OnImageDataChanged;
        _brushStateReporter.MouseLeave += OnMouseLeave;

        CloneStampControlsViewModel.OnNavigateTo();

        RaisePropertyChanged(nameof(IsShowInstruction));

        _eventAggregator.GetEvent<SpaceKeyEvent>().Subscribe(OnSpaceKeyPressed);
        _eventAggregator.GetEvent<AltKeyDownEvent>().Subscribe(EnterAlternateModeByKeyPress);
        _eventAggregator.GetEvent<AltKeyUpEvent>().Subscribe(ExitAlternateModeByKeyPress);

        _renderManager.ScaleChanged += OnScaleChanged;

        _logger.WriteLogEnd(InstrumentName + " Launch");
    }

    /// <summary>
    /// Detaches the scale, control and pointer handlers before the model completes the
    /// clone-and-stamp edit. Key subscriptions are removed last, after the model's navigation
    /// finishes.
    /// </summary>
    public async Task OnNavigateFromAsync()
    {
        _logger.WriteLogStart(InstrumentName + " Apply");

        _renderManager.ScaleChanged -= OnScaleChanged;

        _imageViewModel.ResetControlSettings();

        _model.ImageDataChanged -= OnImageDataChanged;
        _brushStateReporter.MouseLeave -= OnMouseLeave;

        _model.CompleteCloneAndStamp();

        CloneStampControlsViewModel.OnNavigateFrom();

        await _model.OnNavigateFromAsync().FreeContext();

        _eventAggregator.GetEvent<SpaceKeyEvent>().Unsubscribe(OnSpaceKeyPressed);
        _eventAggregator.GetEvent<AltKeyDownEvent>().Unsubscribe(EnterAlternateModeByKeyPress);
        _eventAggregator.GetEvent<AltKeyUpEvent>().Unsubscribe(ExitAlternateModeByKeyPress);
        _logger.WriteLogEnd(InstrumentName + " Apply");
    }

    /// <summary>
    /// Clears the view's copies of both points after the model reports a reset, which shows the
    /// instruction again and disables the cursor.
    /// </summary>
    private void OnEditReseted()
    {
        SetUIClonePoint(default);
        SetUIStampPoint(default);
    }

    /// <summary>
    /// Brush settings can't open while the left button is held, such as during a stroke.
    /// </summary>
    private bool CanExecuteShowBrushSettings()
    {
        return Mouse.LeftButton != MouseButtonState.Pressed;
    }
}
