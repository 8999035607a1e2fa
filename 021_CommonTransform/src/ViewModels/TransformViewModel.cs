/*
 * Backs a transform screen by mirroring a TransformModel into bindable properties, so the view can
 * show the two images, rotation angle, lock state, transform matrix and flip state. The
 * constructor builds the model and a zoom view model. Init then subscribes to the model's events,
 * so changes made by the model flow into these properties. The Angle, Size and TransformMatrix
 * setters push values back into the model. OnNavigateTo must run before OnNavigateFromAsync: it
 * loads the document, waits for the model to prepare and sets IsTransformReady, which decides
 * whether leaving applies the last matrix.
 */
namespace Common.Transform.ViewModels
{
  using System;
  using System.Windows;
  using System.Windows.Media;
  using Common.Core.Interfaces;
  using Common.Core.Interfaces.ImageView;
  using Cropping.Enums;
  using Common.ImageView.Models;
  using Common.Infrastructure.DataModels;
  using Common.Infrastructure.Enums;
  using Common.Infrastructure.Events.UIEvents;
  using Common.Infrastructure.Logics;
  using Common.Localizer.Helpers;
  using Common.MVVM;
  using Common.Settings;
  using Common.Transform.Models;
  using Common.Transform.Views;
  using Luminar.PreviewImage.ViewModels;
  using Prism.Events;
  using Unity;

  /// <summary>
  /// The property setters raise change notifications only when the value differs, except
  /// ToolbarView (which uses Equals), TransformMatrix and Size, which notify and update the model
  /// on every assignment.
  /// </summary>
  public class TransformViewModel : ObservableItem, INavigateAwareAsync
  {
    readonly IEventAggregator _eventAggregator;
    readonly IUIController _uiController;

    /// <summary>
    /// Created in the constructor and never replaced, so the event handlers wired in Init stay
    /// attached for this view model's lifetime.
    /// </summary>
    readonly TransformModel _model;

    private TransformToolbarViewModel _toolbarViewModel;
    private ZoomImageViewModel _zoomImageViewModel;

    private System.Windows.Media.Imaging.BitmapSource _foregroundImage;
    private System.Windows.Media.Imaging.BitmapSource _backgroundImage;
    private Size _viewboxSize;
    private System.Drawing.Size _textureSize;

    private double _imageAngle;
    private bool _isDragRotating;
    private bool _isLock;

    private CropRatioEnum _cropRatio;
    private double _customRatioWidth;
    private double _customRatioHeight;

    private PointPositionEnum _currentPosition;
    private Point _currentMousePosition;
    private double _sizeViewerWidth;
    private double _sizeViewerHeight;
    private IImageDocument _document;
    private Matrix _transformMatrix;
    private double _angle;
    private Size _size;

    private IControlSettings _controlSettings;

    /// <summary>
    /// Grid mirror factors: this class only sets them to 1 or negates them, so from here they hold
    /// 1 or -1, and a negative value means the grid is flipped on that axis.
    /// </summary>
    private double _gridScaleX;
    private double _gridScaleY;
    /// <summary>
    /// Cleared at the start of each navigation and set only after PrepareTransform completes;
    /// OnNavigateFromAsync reads the field to decide whether to apply the last matrix.
    /// </summary>
    private bool _isTransformReady;
    private FrameworkElement _toolbarView;
    public FrameworkElement ToolbarView
    {
      get => _toolbarView;
      set
      {
        if (Equals(_toolbarView, value))
        {
          return;
        }

        _toolbarView = value;
        RaisePropertyChanged(() => ToolbarView);
      }
    }

    public TransformToolbarViewModel ToolbarViewModel
    {
      get => _toolbarViewModel;
      set
      {
        if (_toolbarViewModel != value)
        {
          _toolbarViewModel = value;
          RaisePropertyChanged(() => ToolbarViewModel);
        }
      }
    }

    public ZoomImageViewModel ZoomImageViewModel
    {
      get => _zoomImageViewModel;
      set
      {
        if (_zoomImageViewModel != value)
        {
          _zoomImageViewModel = value;
          RaisePropertyChanged(() => ZoomImageViewModel);
        }
      }
    }

    public double ImageAngle
    {
      get => _imageAngle;

      set
      {
        if (_imageAngle != value)
        {
          _imageAngle = value;
          RaisePropertyChanged(() => ImageAngle);
        }
      }
    }

    public System.Windows.Media.Imaging.BitmapSource ForegroundImage
    {
      get => _foregroundImage;
      private set
      {
        if (_foregroundImage != value)
        {
          _foregroundImage = value;
          RaisePropertyChanged(() => ForegroundImage);
        }
      }
    }

    public System.Windows.Media.Imaging.BitmapSource BackgroundImage
    {
      get => _backgroundImage;
      private set
      {
        if (_backgroundImage != value)
        {
          _backgroundImage = value;
          RaisePropertyChanged(() => BackgroundImage);
        }
      }
    }

    public Size ViewboxSize
    {
      get => _viewboxSize;
      private set
      {
        if (_viewboxSize != value)
        {
          _viewboxSize = value;
          RaisePropertyChanged(() => ViewboxSize);
        }
      }
    }

    public System.Drawing.Size TextureSize
    {
      get => _textureSize;
      private set
      {
        if (_textureSize != value)
        {
          _textureSize = value;
          RaisePropertyChanged(() => TextureSize);
        }
      }
    }

    public bool IsLock
    {
      get => _isLock;

      set
      {
        if (_isLock != value)
        {
          _isLock = value;
          RaisePropertyChanged(() => IsLock);
        }
      }
    }

    public bool IsDragRotating
    {
      get => _isDragRotating;

      set
      {
        if (_isDragRotating != value)
        {
          _isDragRotating = value;
          RaisePropertyChanged(() => IsDragRotating);
        }
      }
    }

    public CropRatioEnum CropRatio
    {
      get => _cropRatio;

      set
      {
        if (_cropRatio != value)
        {
          _cropRatio = value;
          RaisePropertyChanged(() => CropRatio);
        }
      }
    }

    public double CustomRatioWidth
    {
      get => _customRatioWidth;

      set
      {
        if (_customRatioWidth != value)
        {
          _customRatioWidth = value;
          RaisePropertyChanged(() => CustomRatioWidth);
        }
      }
    }

    public double CustomRatioHeight
    {
      get => _customRatioHeight;

      set
      {
        if (_customRatioHeight != value)
        {
          _customRatioHeight = value;
          RaisePropertyChanged(() => CustomRatioHeight);
        }
      }
    }

    public PointPositionEnum CurrentPosition
    {
      get => _currentPosition;

      set
      {
        if (_currentPosition != value)
        {
          _currentPosition = value;
          RaisePropertyChanged(() => CurrentPosition);
          RaisePropertyChanged(() => SizeViewerVisibility);
        }
      }
    }

    public Point CurrentMousePosition
    {
      get => _currentMousePosition;
      set
      {
        if (_currentMousePosition != value)
        {
          _currentMousePosition = value;
          RaisePropertyChanged(() => CurrentMousePosition);
          RaisePropertyChanged(() => SizeViwerPosition);
        }
      }
    }

    public double SizeViewerWidth
    {
      get => _sizeViewerWidth;
      set
      {
        if (_sizeViewerWidth != value)
        {
          _sizeViewerWidth = value;
          RaisePropertyChanged(() => SizeViewerWidth);
        }
      }
    }

    public double SizeViewerHeight
    {
      get => _sizeViewerHeight;
      set
      {
        if (_sizeViewerHeight != value)
        {
          _sizeViewerHeight = value;
          RaisePropertyChanged(() => SizeViewerHeight);
        }
      }
    }

    /// <summary>
    /// Shows the size label while any handle other than Move is active; the CurrentPosition setter
    /// raises this property because it has no backing field.
    /// </summary>
    public Visibility SizeViewerVisibility
    {
      get => CurrentPosition != PointPositionEnum.Move ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>
    /// Recomputed on every read; the CurrentMousePosition setter raises it so the label follows the
    /// cursor.
    /// </summary>
    public Point SizeViwerPosition
    {
      get => GetSizeViewerPosition();
    }

    /// <summary>
    /// Every assignment, including a matrix that arrives from the model's TransformMatrixUpdated
    /// event, is written back with StoreTransformMatrix.
    /// </summary>
    public Matrix TransformMatrix
    {
      get => _transformMatrix;
      set
      {
        _transformMatrix = value;
        RaisePropertyChanged(() => TransformMatrix);
        _model.StoreTransformMatrix(value);
      }
    }

    /// <summary>
    /// When the model raises AngleChanged, OnAngleChanged routes through this setter, so a changed
    /// value is passed back to SetAngle, while an equal value is skipped entirely.
    /// </summary>
    public double Angle
    {
      get => _angle;
      set
      {
        if (_angle != value)
        {
          _angle = value;
          RaisePropertyChanged(() => Angle);
          _model.SetAngle(value);
        }
      }
    }

    /// <summary>
    /// No equality check: assigning the same size still notifies the view and calls SetSize on the
    /// model.
    /// </summary>
    public Size Size
    {
      get => _size;
      set
      {
        _size = value;
        RaisePropertyChanged(() => Size);
        _model.SetSize(value);
      }
    }

    public IControlSettings ControlSettings
    {
      get => _controlSettings;
      set
      {
        if (_controlSettings != value)
        {
          _controlSettings = value;
          RaisePropertyChanged(() => ControlSettings);
        }
      }
    }

    /// <summary>
    /// Colour entries get their display names through the translator, so their labels follow the
    /// current UI language.
    /// </summary>
    public BackgroundColorList BackgroundColorList { get; } = new BackgroundColorList((x) => TranslatorExtension.Translate(x));

    public double GridScaleX
    {
      get { return _gridScaleX; }
      set
      {
        if (_gridScaleX != value)
        {
          _gridScaleX = value;
          RaisePropertyChanged(() => GridScaleX);
        }
      }
    }

    public double GridScaleY
    {
      get { return _gridScaleY; }
      set
      {
        if (_gridScaleY != value)
        {
          _gridScaleY = value;
          RaisePropertyChanged(() => GridScaleY);
        }
      }
    }

    public bool IsTransformReady
    {
      get => _isTransformReady;
      set
      {
        if (_isTransformReady != value)
        {
          _isTransformReady = value;
          RaisePropertyChanged(() => IsTransformReady);
        }
      }
    }

    /// <summary>
    /// Only uiController is null-checked here; renderManager and layersManager are handed straight
    /// to the zoom view model and the transform model.
    /// </summary>
    [InjectionConstructor]
    public TransformViewModel(IRenderManager renderManager, ILayersManager layersManager, IUIController uiController)
    {
      _uiController = uiController ?? throw new ArgumentNullException(nameof(uiController));
      _zoomImageViewModel = new ZoomImageViewModel(renderManager);
      _model = new TransformModel(renderManager, layersManager);
      // The event aggregator comes from the shared static container rather than from injection, so
      // progress messages reach the same subscribers as the rest of the application.
      _eventAggregator = EventContainer.EventInstance.EventAggregator;
      Init();
    }

    /// <summary>
    /// Runs once from the constructor, so each event below gets exactly one subscription per
    /// instance.
    /// </summary>
    private void Init()
    {
      IsTransformReady = false;
      // A custom toolbar view is set only for the two listed application IDs; any other ID leaves
      // ToolbarView null.
      switch (ApplicationHelper.Instance.AppInfo.ApplicationID)
      {
        case ApplicationIDEnum.LuminarFlex:
        case ApplicationIDEnum.AirBrush:
          ToolbarView = new TransformToolbarSydalinView();
          break;
      }

      // Fixed label size, in the same units as CurrentMousePosition; GetSizeViewerPosition builds
      // its offsets from these two values.
      SizeViewerWidth = 123;
      SizeViewerHeight = 27;

      _model.AngleChanged += OnAngleChanged;
      _model.Reset += OnReset;
      _model.IsLockChanged += OnLockChanged;

      // Assigned to the field rather than the property, so no change notification is raised; this
      // happens during construction, before any view binds.
      _toolbarViewModel = new TransformToolbarViewModel(_model);
      _model.TransformMatrixUpdated += OnTransformMatrixUpdated;
      _model.BackgroundImageUpdated += OnBackgroundImageUpdated;
      _model.ForegroundImageUpdated += OnForegroundImageUpdated;

      _model.FlipHorizontal += OnFlipHorizontal;
      _model.FlipVertical += OnFlipVertical;
    }

    private void OnLockChanged(bool isLock)
    {
      IsLock = isLock;
    }

    private void OnTransformMatrixUpdated(Matrix matrix)
    {
      TransformMatrix = matrix;
    }

    private void OnBackgroundImageUpdated(System.Windows.Media.Imaging.BitmapSource background)
    {
      BackgroundImage = background;
    }

    private void OnForegroundImageUpdated(System.Windows.Media.Imaging.BitmapSource foreground)
    {
      ForegroundImage = foreground;
    }

    private void OnAngleChanged(double angle)
    {
      Angle = angle;
    }

    /// <summary>
    /// Returns the view to its neutral state: zero angle (forwarded to the model by the setter),
    /// identity matrix (stored back in the model) and unflipped grid.
    /// </summary>
    private void OnReset()
    {
      Angle = 0;
      TransformMatrix = Matrix.Identity;
      GridScaleX = GridScaleY = 1;
    }

    /// <summary>
    /// Marks the zoom control as the Transform view with both compare modes turned off.
    /// </summary>
    private IControlSettings CreateControlSettings(IImageDocument imageDocument)
    {
      return new ControlSettings
      {
        ControlType = NavigationToViewEnum.Transform,
        IsCanQuickCompare = false,
        IsCanCompare = false,
      };
    }

    /// <summary>
    /// Order matters: the model must receive the document before ViewboxSize and TextureSize are
    /// read from it, and ControlSettings must exist before the zoom view model loads them.
    /// </summary>
    public async void OnNavigateTo(IImageDocument document)
    {
      _document = document;
      // Cleared first so that leaving before preparation finishes skips ApplyLastMatrix.
      IsTransformReady = false;
      ControlSettings = CreateControlSettings(document);
      _model.NavigateTo(_document);
      ViewboxSize = _model.ViewboxSize;
      TextureSize = _model.TextureSize;
      _zoomImageViewModel.LoadControlSettings(ControlSettings);
      // Flips from a previous visit are dropped, so each document starts with an unmirrored grid.
      GridScaleX = GridScaleY = 1;
      _eventAggregator.GetEvent<ShowProgress>().Publish(new BlockingProgressInfo(TranslatorExtension.Translate("Preparing...")));
      // A blocking progress message stays visible while the model prepares; IsTransformReady turns
      // on and the message is hidden only after this await completes.
      await _model.PrepareTransform();
      IsTransformReady = true;
      _eventAggregator.GetEvent<HideProgress>().Publish();
    }

    /// <summary>
    /// Applies the pending transform if preparation finished, then restores the zoom settings,
    /// hides progress and asks the UI controller to refresh preset previews.
    /// </summary>
    public async System.Threading.Tasks.Task OnNavigateFromAsync()
    {
      _eventAggregator.GetEvent<ShowProgress>().Publish(new BlockingProgressInfo(TranslatorExtension.Translate("Processing...")));
      // Reads the backing field directly; the result is the same as reading the property.
      if (_isTransformReady)
      {
        await _model.ApplyLastMatrix();
      }
      _zoomImageViewModel.ResetControlSettings();
      _eventAggregator.GetEvent<HideProgress>().Publish();
      _uiController.UpdatePresetsPreview();
    }

    /// <summary>
    /// Works out where the size label goes relative to the cursor for the active handle, so that
    /// the label sits beside the handle rather than under the pointer. Offsets are multiples of the
    /// label's width and height.
    /// </summary>
    private Point GetSizeViewerPosition()
    {
      Point delta;

      // Resize placement, using the default 123 by 27 label with TopRight active: delta = (-123 -
      // 13.5, 13.5) = (-136.5, 13.5), so a cursor at (400, 300) puts the label at (263.5, 313.5),
      // to the left of and just below the cursor.
      if (!IsDragRotating)
      {
        switch (CurrentPosition)
        {
          case PointPositionEnum.TopLeft:
            delta = new Point(SizeViewerHeight / 2, SizeViewerHeight / 2);
            break;

          case PointPositionEnum.Top:
            delta = new Point(-SizeViewerWidth / 2, SizeViewerHeight / 2);
            break;

          case PointPositionEnum.TopRight:
            delta = new Point(-SizeViewerWidth - SizeViewerHeight / 2, SizeViewerHeight / 2);
            break;

          case PointPositionEnum.Right:
            delta = new Point(-SizeViewerWidth - SizeViewerHeight / 2, -SizeViewerHeight / 2);
            break;

          case PointPositionEnum.BottomRight:
            delta = new Point(-SizeViewerWidth - SizeViewerHeight / 2, -SizeViewerHeight * 1.5);
            break;

          case PointPositionEnum.Bottom:
            delta = new Point(-SizeViewerWidth / 2, -SizeViewerHeight * 1.5);
            break;

          case PointPositionEnum.BottomLeft:
            delta = new Point(SizeViewerHeight / 2, -SizeViewerHeight * 1.5);
            break;

          case PointPositionEnum.Left:
            delta = new Point(SizeViewerHeight / 2, -SizeViewerHeight / 2);
            break;

          default:
            delta = new Point(0, 0);
            break;
        }
      }
      else
      {
        // Rotation uses a different table. For example, BottomRight gives delta = (-123, -54), so
        // a cursor at (400, 300) puts the label at (277, 246), and any other position, including
        // Move, gets no offset.
        switch (CurrentPosition)
        {
          case PointPositionEnum.TopLeft:
            delta = new Point(SizeViewerHeight, 0);
            break;

          case PointPositionEnum.Top:
            delta = new Point(-SizeViewerWidth / 2 + SizeViewerHeight / 2, 0);
            break;

          case PointPositionEnum.TopRight:
            delta = new Point(-SizeViewerWidth, 0);
            break;

          case PointPositionEnum.Right:
            delta = new Point(-SizeViewerWidth - SizeViewerHeight / 2, -SizeViewerHeight);
            break;

          case PointPositionEnum.BottomRight:
            delta = new Point(-SizeViewerWidth, -SizeViewerHeight * 2);
            break;

          case PointPositionEnum.Bottom:
            delta = new Point(-SizeViewerWidth / 2 + SizeViewerHeight / 2, -SizeViewerHeight * 2);
            break;

          case PointPositionEnum.BottomLeft:
            delta = new Point(SizeViewerHeight, -SizeViewerHeight * 2);
            break;

          case PointPositionEnum.Left:
            delta = new Point(SizeViewerHeight, -SizeViewerHeight);
            break;

          default:
            delta = new Point(0, 0);
            break;
        }
      }

      // Point is a value type, so Offset shifts this local copy and leaves CurrentMousePosition
      // unchanged.
      Point result = CurrentMousePosition;
      result.Offset(delta.X, delta.Y);
      return result;
    }

    /// <summary>
    /// Negating the factor mirrors the grid along X, and a second flip restores it; the change is
    /// sent to the view but not to the model.
    /// </summary>
    private void OnFlipHorizontal()
    {
      GridScaleX = -GridScaleX;
    }

    /// <summary>
    /// Same toggle on the Y axis: -1 becomes 1 and 1 becomes -1.
    /// </summary>
    private void OnFlipVertical()
    {
      GridScaleY = -GridScaleY;
    }
  }
}
