/*
 * Drives an orientation-editing screen: it wraps a SetOrientationModel, mirrors the center, blend
 * and rotation values the model reports into bindable properties, and sends edits back through a
 * command as either a preview or a committed update. It also picks a toolbar view by application
 * ID and gives it a toolbar view model that shares the same model. OnNavigateTo attaches the
 * model's events, activates the toolbar and the model, then loads the image-control settings.
 * OnNavigateFrom undoes these steps in reverse, so the two calls are meant to come in pairs.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Threading;
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.Interfaces.ImageView;
using Common.GLImageView.Views;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics;
using Common.ImageView.Models;
using Common.MVVM;
using Common.SetOrientation.Models;
using Common.SetOrientation.Views;
using Prism.Commands;

namespace Common.SetOrientation.ViewModels
{
    internal class SetOrientationViewModel : ObservableItem, INavigateAware
    {
        #region Properties

        /// <summary>
        /// Init builds this and writes it straight into the field, so no change notification is
        /// raised for that first value.
        /// </summary>
        public ToolBarSetOrientationViewModel ToolBarViewModel
        {
            get => _toolBarViewModel;
            set
            {
                if (_toolBarViewModel != value)
                {
                    _toolBarViewModel = value;
                    RaisePropertyChanged(() => ToolBarViewModel);
                }
            }
        }

        /// <summary>
        /// X and Y become the first two arguments of the model's update calls. Because Point is a
        /// struct, the shift handlers replace the whole Point rather than changing only X or Y.
        /// </summary>
        public Point CenterPoint
        {
            get => _centerPoint;
            set
            {
                if (_centerPoint != value)
                {
                    _centerPoint = value;
                    RaisePropertyChanged(() => CenterPoint);
                }
            }
        }

        public double Rotation
        {
            get => _rotation;
            set
            {
                if (_rotation != value)
                {
                    _rotation = value;
                    RaisePropertyChanged(() => Rotation);
                }
            }
        }

        public double BlendDistance
        {
            get => _blendDistance;
            set
            {
                if (_blendDistance != value)
                {
                    _blendDistance = value;
                    RaisePropertyChanged(() => BlendDistance);
                }
            }
        }

        /// <summary>
        /// The image control's start-draw callback sets this to true, and ReinitControl drives it
        /// back to false.
        /// </summary>
        public bool IsControlInitialized
        {
            get => _isControlInitialized;
            set
            {
                if (_isControlInitialized != value)
                {
                    _isControlInitialized = value;
                    RaisePropertyChanged(() => IsControlInitialized);
                }
            }
        }

        /// <summary>
        /// Created on first read. The argument chooses a preview (true), a committed update (false)
        /// or no action (null).
        /// </summary>
        public DelegateCommand<bool?> СhangedCommand => 
            _сhangedCommand ?? (_сhangedCommand = new DelegateCommand<bool?>(ChangedCommandExecute));

        public Common.GLImageView.Views.GLImageView ImageView
        {
            get => _imageView;
            set
            {
                if (_imageView != value)
                {
                    _imageView = value;
                    RaisePropertyChanged(() => ImageView);
                }
            }
        }

        public FrameworkElement ToolbarView
        {
            get => _toolbarView;
            set
            {
                if (!Equals(_toolbarView, value))
                {
                    _toolbarView = value;
                    RaisePropertyChanged(() => ToolbarView);
                }
            }
        }

        /// <summary>
        /// Updated from the model's ImageSizeChanged event; height is set first, and each dimension
        /// raises its own notification.
        /// </summary>
        public double ImageControlWidth
        {
            get => _imageControlWidth;
            set
            {
                if (_imageControlWidth != value)
                {
                    _imageControlWidth = value;
                    RaisePropertyChanged(() => ImageControlWidth);
                }
            }
        }

        public double ImageControlHeight
        {
            get => _imageControlHeight;
            set
            {
                if (_imageControlHeight != value)
                {
                    _imageControlHeight = value;
                    RaisePropertyChanged(() => ImageControlHeight);
                }
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Created in the constructor before Init runs and shared with the toolbar view model, so
        /// both react to the same model events.
        /// </summary>
        private SetOrientationModel _setOrientationModel;

        private Point _centerPoint;
        private double _rotation;
        private double _blendDistance;
        private bool _isControlInitialized;

        private Dispatcher _uiDispatcher;

        private double _imageControlWidth;
        private double _imageControlHeight;

        private FrameworkElement _toolbarView;
        private ToolBarSetOrientationViewModel _toolBarViewModel;

        private DelegateCommand<bool?> _сhangedCommand;

        private Common.GLImageView.Views.GLImageView _imageView;
        /// <summary>
        /// Taken from the image view's DataContext; it receives the control settings and the
        /// part-image zoom.
        /// </summary>
        private IImageViewModel _imageViewModel;
        #endregion

        #region Constructors

        /// <summary>
        /// The image view's DataContext must implement IImageViewModel or the cast throws. The
        /// model must exist before Init, which passes it to the toolbar view model.
        /// </summary>
        public SetOrientationViewModel(IRenderManager renderManager, Common.GLImageView.Views.GLImageView imageView)
        {
            ImageView = imageView ?? throw new ArgumentNullException(nameof(imageView));
            _imageViewModel = (IImageViewModel) imageView.DataContext;
            _setOrientationModel = new SetOrientationModel(renderManager);
            Init();
        }

        #endregion

        #region Implementation of INavigateAware

        public void OnNavigateTo(IImageDocument document)
        {
            if (document != null)
            {
                // Handlers are attached before the model's NavigateTo runs, so any values the
                // model reports during that call can reach them. A null document skips the whole
                // setup.
                _setOrientationModel.CurrentLayoutChanged += OnCurrentLayoutChanged;
                _setOrientationModel.PartImageCurrentChanged += OnPartImageCurrentChanged;

                _setOrientationModel.ImageSizeChanged += OnImageSizeChanged;

                _setOrientationModel.OrientationFromCoreSet +=OnOrientationFromCoreSet;
                _setOrientationModel.HorShiftFromCoreSet += OnHorShiftFromCoreSet;
                _setOrientationModel.VertShiftFromCoreSet += OnVertShiftFromCoreSet;
                _setOrientationModel.BlendFromCoreSet += OnBlendFromCoreSet;
                _setOrientationModel.RotationFromCoreSet += OnRotationFromCoreSet;
              
                // The toolbar subscribes to the same model events here, so both view models update
                // from one source.
                _toolBarViewModel.OnNavigateTo();
                _setOrientationModel.NavigateTo(document);

                // Settings are loaded last; their StartDraw callback later marks the control as
                // initialized.
                _imageViewModel.LoadControlSettings(CreateControlSettings());
            }
        }

        public void OnNavigateFrom()
        {
            // The model and toolbar are deactivated before the handlers are detached, which is the
            // reverse of OnNavigateTo.
            _setOrientationModel.NavigateFrom();
            _toolBarViewModel.OnNavigateFrom();

            _imageViewModel.ResetControlSettings();

            _setOrientationModel.CurrentLayoutChanged -= OnCurrentLayoutChanged;
            _setOrientationModel.PartImageCurrentChanged -= OnPartImageCurrentChanged;

            _setOrientationModel.ImageSizeChanged -= OnImageSizeChanged;

            _setOrientationModel.OrientationFromCoreSet -= OnOrientationFromCoreSet;
            _setOrientationModel.HorShiftFromCoreSet -= OnHorShiftFromCoreSet;
            _setOrientationModel.VertShiftFromCoreSet -= OnVertShiftFromCoreSet;
            _setOrientationModel.BlendFromCoreSet -= OnBlendFromCoreSet;
            _setOrientationModel.RotationFromCoreSet -= OnRotationFromCoreSet;

            // Clears the zoom that OnPartImageCurrentChanged last set.
            _imageViewModel.PartImageZoom = null;
        }

        #endregion

        #region Methods

        private void Init()
        {
            _uiDispatcher = Dispatcher.CurrentDispatcher;

            // Two application IDs share one toolbar view and a third gets another; the chosen
            // view's DataContext is set to the toolbar view model afterwards.
            switch (ApplicationHelper.Instance.AppInfo.ApplicationID)
            {
                case ApplicationIDEnum.Luminar:
                case ApplicationIDEnum.LightZone:
                    ToolbarView = new ToolBarSetOrientationLuminarView();
                    break;
                case ApplicationIDEnum.Aurora:
                    ToolbarView = new ToolBarSetOrientationAuroraView();
                    break;
            }
            _toolBarViewModel = new ToolBarSetOrientationViewModel(_setOrientationModel);
            ToolbarView.DataContext = _toolBarViewModel;
        }

        /// <summary>
        /// Reads the backing fields, so it sends whatever the bindings last wrote. For example,
        /// isPreview true with center (10, 20) calls PreviewUpdateOrientation(10, 20, blend,
        /// rotation).
        /// </summary>
        private void ChangedCommandExecute(bool? isPreview)
        {
            if (isPreview != null && isPreview.Value)
            {
                _setOrientationModel.PreviewUpdateOrientation(_centerPoint.X, _centerPoint.Y, _blendDistance,
                    _rotation);
            }
            else if (isPreview != null)
            {
                _setOrientationModel.UpdateOrientation(_centerPoint.X, _centerPoint.Y, _blendDistance, _rotation);
            }
        }

        /// <summary>
        /// Turns off both compare modes, starts in fit-to-screen zoom and routes the control's
        /// first draw to OnStartDraw.
        /// </summary>
        private IControlSettings CreateControlSettings()
        {
            var settings = new ControlSettings
            {
                ControlType = NavigationToViewEnum.SetOrientation,
                IsCanQuickCompare = false,
                IsCanCompare = false,
                StartZoomMode = ZoomModeEnum.Fit2Screen,
                StartDraw = OnStartDraw
            };
            return settings;
        }

        private void OnCurrentLayoutChanged()
        {
            ReinitControl();
        }

        /// <summary>
        /// Forces a change notification whatever the current value. From true, the first line sets
        /// it to false and the second does nothing. From false, it goes to true and then back to
        /// false, raising two notifications. Either way it ends at false until OnStartDraw sets it
        /// again.
        /// </summary>
        private void ReinitControl()
        {
            IsControlInitialized = !IsControlInitialized;
            IsControlInitialized = false;
        }

        private void OnImageSizeChanged(Size size)
        {
            ImageControlHeight = size.Height;
            ImageControlWidth = size.Width;
        }

        private void OnPartImageCurrentChanged(ImageVary imageVary)
        {
            _imageViewModel.PartImageZoom = imageVary;
        }

        /// <summary>
        /// Applies all four values at once; each property raises a notification only if its value
        /// actually changed.
        /// </summary>
        private void OnOrientationFromCoreSet(double hShift, double vShift, double blend, double angle)
        {
            CenterPoint = new Point(hShift, vShift);
            BlendDistance = blend;
            Rotation = angle;
        }

        /// <summary>
        /// Keeps Y and replaces X: with center (5, 8) and hShift 12, the new center is (12, 8).
        /// </summary>
        private void OnHorShiftFromCoreSet(double hShift)
        {
            CenterPoint = new Point(hShift, CenterPoint.Y);
        }

        private void OnVertShiftFromCoreSet(double vShift)
        {
            CenterPoint = new Point(CenterPoint.X, vShift);
        }

        private void OnBlendFromCoreSet(double blend)
        {
            BlendDistance = blend;
        }

        private void OnRotationFromCoreSet(double angle)
        {
            Rotation = angle;
        }

        /// <summary>
        /// The point is ignored; only the fact that drawing has started matters.
        /// </summary>
        private void OnStartDraw(Point point)
        {
            IsControlInitialized = true;
        }

        #endregion
    }
}
