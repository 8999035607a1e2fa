/*
 * Drives mouse, wheel and touch interaction on the panorama zoom view and mirrors zoom state from
 * PanoramaZoomImageModel into bindable properties. With Space held, a left drag pans through
 * PanoramaMoveViewModel; otherwise it goes to PanoramaShiftViewModel, while the wheel and touch
 * deltas always go to the move helper. A static 100 ms timer started on left-button release turns
 * a click that did not move into a zoom at that point. LoadControlSettings subscribes to the model
 * and is paired with ResetControlSettings, which removes the same handlers; the cursor is re-read
 * after most input.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Common.Core.Models.Image;
using Common.Core.Interfaces;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces.Cursors;
using Common.Infrastructure.Models.Canvas.ImageContainer.Models;
using Common.MVVM;
using Luminar.DAM.Core.Interfaces;
using Luminar5.UI.Models.RightPanel;
using Prism.Commands;
using Prism.Events;

namespace Luminar5.UI.ViewModels.RightPanel.Library.Panorama
{
  public class PanoramaZoomImageViewModel : ObservableItem
  {
    private readonly PanoramaCursorProvider _cursorsProvider;
    /// <summary>
    /// One timer shared by every instance, bound to the dispatcher of the thread that first touches
    /// this type; its Tag points at the most recently constructed view model, which is the only one
    /// the tick handler acts on.
    /// </summary>
    private static readonly DispatcherTimer ClickWaitTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(100), DispatcherPriority.Background, OnMouseWaitTimerTick, Dispatcher.CurrentDispatcher);
    private readonly PanoramaZoomImageModel _zoomImageModel;
    private readonly PanoramaShiftViewModel _shiftViewModel;
    private readonly PanoramaMoveViewModel _moveViewModel;

    private double _partImageActualWidth;
    private double _partImageActualHeight;
    private double _availableWidth;
    private double _availableHeight;
    private bool _isZoomImagesVisible;
    private SolidColorBrush _backgroundColor;
    private Size _controlSize;
    private ImageStateInfo _imageStateInfo;
    private ZoomModeEnum _zoomMode;
    private double _scale;
    private Size _imageMarginSize;
    /// <summary>
    /// Position of the last left-button press, compared in the tick handler to tell a click from a
    /// drag.
    /// </summary>
    private Point _previousPosition;
    /// <summary>
    /// Latest mouse-move arguments captured while the click timer runs; the tick handler reads them
    /// and does nothing while this is still null.
    /// </summary>
    private MouseEventArgs _buttonUnpArgs;
    /// <summary>
    /// Read live from the keyboard on each access, so it reflects Space at the moment of the check.
    /// </summary>
    private static bool IsSpacePressed => Keyboard.IsKeyDown(Key.Space);

    /// <summary>
    /// The provider computes the cursor on each get; UpdateCursor raises a change for this property
    /// so the view asks again.
    /// </summary>
    public IDynamicCursor DynamicCursor => _cursorsProvider.GetCurrentCursor();
    /// <summary>
    /// Panning is possible while a pan is underway, or when Space is held and the zoom mode is not
    /// Fit.
    /// </summary>
    public bool IsCanMove => _moveViewModel.IsImageMoving || (IsSpacePressed && ImageStateInfo.ZoomMode != ZoomModeEnum.Fit);
    /// <summary>
    /// With no state info yet, the null-conditional yields null, which is unequal to Fit, so
    /// shifting counts as possible.
    /// </summary>
    public bool IsCanShift => _shiftViewModel.IsImageMoving || ImageStateInfo?.ZoomMode != ZoomModeEnum.Fit;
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

    public event Action<Size> PartImageSizeChanged;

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

    #region Commands

    private DelegateCommand _parentGridSizeChangedCommand;
    private DelegateCommand<MouseButtonEventArgs> _mouseLeftButtonDownCommand;
    private DelegateCommand<MouseButtonEventArgs> _mouseLeftButtonUpCommand;
    private DelegateCommand<MouseEventArgs> _mouseMoveCommand;
    private DelegateCommand<MouseEventArgs> _mouseEnterCommand;
    private DelegateCommand<MouseEventArgs> _mouseLeaveCommand;
    private DelegateCommand<MouseWheelEventArgs> _mouseWheelCommand;
    private DelegateCommand<DpiChangedEventArgs> _dpiChangedCommand;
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

    private DelegateCommand<ManipulationDeltaEventArgs> _manipulationDeltaCommand;
    private DelegateCommand<ManipulationInertiaStartingEventArgs> _manipulationInertiaStartingCommand;
    private DelegateCommand<ManipulationStartedEventArgs> _manipulationStartedCommand;
    private DelegateCommand<ManipulationCompletedEventArgs> _manipulationCompletedCommand;
    public DelegateCommand<ManipulationDeltaEventArgs> ManipulationDeltaCommand => _manipulationDeltaCommand ?? (_manipulationDeltaCommand = new DelegateCommand<ManipulationDeltaEventArgs>(OnManipulationDeltaChanged));
    public DelegateCommand<ManipulationInertiaStartingEventArgs> ManipulationInertiaStartingCommand => _manipulationInertiaStartingCommand ?? (_manipulationInertiaStartingCommand = new DelegateCommand<ManipulationInertiaStartingEventArgs>(OnManipulationInertiaStarting));
    public DelegateCommand<ManipulationStartedEventArgs> ManipulationStartedCommand => _manipulationStartedCommand ?? (_manipulationStartedCommand = new DelegateCommand<ManipulationStartedEventArgs>(OnManipulationStarted));
    public DelegateCommand<ManipulationCompletedEventArgs> ManipulationCompletedCommand => _manipulationCompletedCommand ?? (_manipulationCompletedCommand = new DelegateCommand<ManipulationCompletedEventArgs>(OnManipulationCompleted));

    #endregion

    public PanoramaZoomImageViewModel(IPanoramaRenderManager renderManager,
                                      IEventAggregator eventAggregator,
                                      IPanoramaComposerStorage panoramaComposer)
    {
      // All three helpers share the one render manager; the cursor provider reads from this view
      // model and the shift helper to choose a cursor.
      _moveViewModel = new PanoramaMoveViewModel(renderManager);
      _shiftViewModel = new PanoramaShiftViewModel(renderManager, panoramaComposer);
      _zoomImageModel = new PanoramaZoomImageModel(renderManager, eventAggregator);
      _cursorsProvider = new PanoramaCursorProvider(this, _shiftViewModel);
      // Overwrites the shared timer's Tag, so a newer instance takes over the click-to-zoom path
      // from any older one.
      ClickWaitTimer.Tag = this;
    }

    /// <summary>
    /// Calling this twice without a Reset in between would attach each model handler twice, since
    /// Subscribe uses +=.
    /// </summary>
    public void LoadControlSettings()
    {
      Subscribe();
      _zoomImageModel?.LoadModel();
      _moveViewModel.LoadControlSettings();
    }
    public void ResetControlSettings()
    {
      Unsubscribe();
      _zoomImageModel?.UnloadModel();
      _moveViewModel.ResetControlSettings();
    }

    public Size GetAvailableImageSize()
    {
      return OnGetSizeView();
    }

    public void KeyDownCommand(KeyEventArgs args)
    {
      UpdateCursor();
    }

    private void Subscribe()
    {
      _zoomImageModel.ImageStateInfoChanged += OnImageStateInfoChanged;
      // A pull callback: the model asks this view model for the current available size instead of
      // being told it.
      _zoomImageModel.GetSizeView = OnGetSizeView;
      _zoomImageModel.SpacePressedChanged += OnSpacePressedChanged;
      _zoomImageModel.VisibilityChange += OnVisibilityChange;
    }

    private void Unsubscribe()
    {
      _zoomImageModel.ImageStateInfoChanged -= OnImageStateInfoChanged;
      _zoomImageModel.SpacePressedChanged -= OnSpacePressedChanged;
      // Cleared so the model no longer calls back into a detached view model.
      _zoomImageModel.GetSizeView = null;
      _zoomImageModel.VisibilityChange -= OnVisibilityChange;
    }

    private void OnVisibilityChange(bool isVisible)
    {
      IsZoomImagesVisible = isVisible;
    }

    /// <summary>
    /// ImageStateInfo is set first because IsCanMove and IsCanShift read its zoom mode; ControlSize
    /// then follows the grid size reported by the model.
    /// </summary>
    private void OnImageStateInfoChanged(ImageStateInfo imageStateInfo)
    {
      ImageStateInfo = imageStateInfo;
      Scale = imageStateInfo.Scale;
      ZoomMode = imageStateInfo.ZoomMode;
      SetImagesGridSizeChanged(imageStateInfo.ImagesGridSize);
    }

    private void OnSpacePressedChanged()
    {
      UpdateCursor();
    }

    private void UpdateCursor()
    {
      RaisePropertyChanged(nameof(DynamicCursor));
    }

    /// <summary>
    /// Fires 100 ms after a left-button release. If a mouse move was recorded, its position equals
    /// the press position and the left button is up, the press counts as a click and the move
    /// helper zooms there with the current zoom mode; e.g. a press at (120, 80) and a recorded move
    /// still at (120, 80) zooms, while (121, 80) does nothing. The timer stops in every case, so
    /// each release gets one check.
    /// </summary>
    private static void OnMouseWaitTimerTick(object sender, EventArgs e)
    {
      if (ClickWaitTimer.Tag is PanoramaZoomImageViewModel viewModel && viewModel._buttonUnpArgs != null)
      {
        var args = viewModel._buttonUnpArgs;
        var inputElement = args.Source as IInputElement;
        var position = args.GetPosition(inputElement);
        if (position == viewModel._previousPosition && args?.LeftButton == MouseButtonState.Released)
        {
          viewModel._moveViewModel.SetMousePosition(position);
          viewModel._moveViewModel.StartZoom(viewModel._zoomMode);
        }
      }
      ClickWaitTimer.Stop();
    }

    private void MouseLeftButtonDownCommandExecute(MouseButtonEventArgs args)
    {
      // Stored before branching so the click test in the tick handler has a reference point for
      // both pan and shift presses.
      _previousPosition = args.GetPosition(args.OriginalSource as IInputElement);
      if (IsSpacePressed)
        _moveViewModel.StartMove(ImageStateInfo.ZoomMode, args);
      else
      {
        // Only the shift path asks the model to raise its visibility change; a Space pan does not.
        _zoomImageModel.RaiseVisibilityChange();
        _shiftViewModel.StartMove(args);
      }
      UpdateCursor();
    }

    private void MouseLeftButtonUpCommandExecute(MouseButtonEventArgs args)
    {
      // Started before the drags are stopped, so mouse moves in the next 100 ms are recorded for
      // the click test.
      ClickWaitTimer.Start();
      UpdateCursor();

      // The helpers are checked in this order, so if both report moving only the pan is stopped.
      if (_moveViewModel.IsImageMoving)
        _moveViewModel.StopMove(ImageStateInfo.ZoomMode, args);
      else if (_shiftViewModel.IsImageMoving)
        _shiftViewModel.StopMove(args);
    }

    private void MouseMoveCommandExecute(MouseEventArgs args)
    {
      // Only moves that arrive while the click timer runs are kept; later moves leave the recorded
      // arguments as they were.
      if (ClickWaitTimer.IsEnabled)
        _buttonUnpArgs = args;
      // Checked on every move, before the cursor refresh, so the cursor can follow the area under
      // the pointer even when nothing is dragged.
      _shiftViewModel.CheckArea(args);
      UpdateCursor();
      // Pan takes priority over shift, matching the release handler.
      if (_moveViewModel.IsImageMoving)
        _moveViewModel.Move(ImageStateInfo.Position, args);
      else if (_shiftViewModel.IsImageMoving)
        _shiftViewModel.Move(args);
    }

    private void MouseEnterCommandExecute(MouseEventArgs args)
    {
    }

    private void DpiChangedCommandExecute(DpiChangedEventArgs arg)
    {
      // Only the horizontal DPI is passed to the model.
      _zoomImageModel.DpiChanged(arg.NewDpi.PixelsPerInchX);
    }

    private void MouseLeaveCommandExecute(MouseEventArgs args)
    {
    }

    private void MouseWheelCommandExecute(MouseWheelEventArgs args)
    {
      // The wheel always zooms through the move helper, whether or not Space is held.
      _moveViewModel.ZoomToPoint(args);
    }



    private void SetImagesGridSizeChanged(Size size)
    {
      // Skips the setter when the size is unchanged.
      if (ControlSize == size)
        return;
      ControlSize = size;
    }

    private void ParentGridSizeChangedCommandExecute()
    {
      // Sends AvailableWidth and AvailableHeight as the view size, so they must already hold the
      // new size when this command runs.
      _zoomImageModel.SetParentGridSize(OnGetSizeView());
    }

    private Size OnGetSizeView()
    {
      return new Size { Width = AvailableWidth, Height = AvailableHeight };
    }

    private void OnManipulationStarted(ManipulationStartedEventArgs args)
    {
      UpdateCursor();
    }

    private void OnManipulationDeltaChanged(ManipulationDeltaEventArgs args)
    {
      // Deltas with no active manipulators are ignored, so nothing is moved or refreshed for them.
      if (!args.Manipulators.Any())
        return;

      UpdateCursor();
      // Touch pans reuse the move helper with the current image position from ImageStateInfo.
      _moveViewModel.HandleManipulation(ImageStateInfo.Position, args, false);
    }

    private void OnManipulationInertiaStarting(ManipulationInertiaStartingEventArgs args)
    {
      // Adjust the deceleration rates based on NEEDS.
      args.TranslationBehavior.DesiredDeceleration = 0.00096;
      // The expansion rate is one hundredth of the translation rate, so a pinch keeps scaling
      // longer after release than a pan keeps sliding.
      args.ExpansionBehavior.DesiredDeceleration = 0.0000096;

      // Stops the event from routing further up the element tree.
      args.Handled = true;
    }

    private void OnManipulationCompleted(ManipulationCompletedEventArgs args)
    {
      // Ends any touch pan through the parameterless StopMove, unlike the mouse path, which passes
      // the zoom mode and arguments.
      _moveViewModel.StopMove();
    }
  }


}
