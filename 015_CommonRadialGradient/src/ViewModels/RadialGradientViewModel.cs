/*
 * Connects an image view to a radial-gradient model. The view binds the center, the angle, the
 * inner and outer control sizes and the on-screen image size. The gradient-changed command turns
 * these into normalized radii and an axes aspect ratio and passes them to the model. OnNavigateTo
 * attaches handlers to the model and the toolbar, navigates both and loads draw settings into the
 * image view model, and OnNavigateFrom undoes all of this. The toolbar view model works on the
 * same gradient model instance that this class takes from the container.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Threading;
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.Interfaces.ImageView;
using Common.GLImageView.Views;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Logics;
using Common.MVVM;
using Common.RadialGradient.Models;
using Common.RadialGradient.Views;
using Common.ImageView.Models;
using Prism.Commands;
using Unity;
using FlipRotate = Common.Infrastructure.Enums.FlipRotate;

namespace Common.RadialGradient.ViewModels
{
    internal class RadialGradientViewModel : ObservableItem, INavigateAware
    {
        /// <summary>
        /// Resolved from the container in the constructor and handed to the toolbar view model in
        /// Init, so both drive one model.
        /// </summary>
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private RadialGradientModel _gradientModel;

        /// <summary>
        /// Captured in Init from the thread that builds the view model.
        /// </summary>
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private Dispatcher _uiDispatcher;

        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private ToolBarViewModel _toolBarViewModel;

        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private Point _centerPoint;

        /// <summary>
        /// Passed to the model unchanged with each gradient update.
        /// </summary>
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private double _angleRadians;

        /// <summary>
        /// Derived in CalculateRatioAndRadiuses as the inner control's width over height, with the
        /// two swapped when the image is turned 90 degrees.
        /// </summary>
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private float _axesAspectRatio;

        /// <summary>
        /// On-screen size of the inner ellipse control; together with the screen image size it
        /// gives the inner radius.
        /// </summary>
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private Size _innerControlSize;

        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private Size _outerControlSize;

        /// <summary>
        /// Divisor that turns on-screen control sizes into fractions of the displayed image.
        /// </summary>
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private Size _screenImageSize;

        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private bool _isControlInitialized;

        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private double _imageRotateAngle;
        private DelegateCommand<bool?> _gradientChangedCommand;
        /// <summary>
        /// Radii are fractions of one image dimension: an inner control 200 high over an image 800
        /// high gives 200 / 2 / 800 = 0.125.
        /// </summary>
        private float _innerRadius;
        private float _outerRadius;
        private bool _isMaskVisible;
        /// <summary>
        /// Width and height are filled from the model's ImageSizeChanged event.
        /// </summary>
        private double _imageControlWidth;
        private double _imageControlHeight;
        private IImageView _imageView;
        private IImageViewModel _imageViewModel;
        private FrameworkElement _toolbarView;

        public Point CenterPoint
        {
            get => _centerPoint;
            set
            {
                // Setting the same point again raises no change notification.
                if (_centerPoint == value)
                    return;

                _centerPoint = value;

                RaisePropertyChanged(() => CenterPoint);
            }
        }

        public double AngleRadians
        {
            get => _angleRadians;
            set
            {
                // Exact comparison, so only an identical value skips the notification.
                if (_angleRadians == value)
                    return;

                _angleRadians = value;

                RaisePropertyChanged(() => AngleRadians);
            }
        }

        public Size InnerControlSize
        {
            get => _innerControlSize;
            set
            {
                if (_innerControlSize == value)
                    return;

                _innerControlSize = value;

                RaisePropertyChanged(() => InnerControlSize);
            }
        }

        public Size OuterControlSize
        {
            get => _outerControlSize;
            set
            {
                if (_outerControlSize == value)
                    return;

                _outerControlSize = value;

                RaisePropertyChanged(() => OuterControlSize);
            }
        }

        public Size ScreenImageSize
        {
            get => _screenImageSize;
            set
            {
                if (_screenImageSize == value)
                    return;

                _screenImageSize = value;

                RaisePropertyChanged(() => ScreenImageSize);
            }
        }

        public bool IsControlInitialized
        {
            get => _isControlInitialized;
            set
            {
                if (_isControlInitialized == value)
                    return;

                _isControlInitialized = value;
                // The model gets the new flag before the property change is raised, so anything
                // bound to the notification sees the model already updated.
                _gradientModel.SetGradientChanged(_isControlInitialized);

                RaisePropertyChanged(() => IsControlInitialized);
            }
        }

        /// <summary>
        /// Built on first read; the nullable flag is passed straight through to the model as the
        /// preview argument.
        /// </summary>
        public DelegateCommand<bool?> GradientChangedCommand => _gradientChangedCommand ?? (_gradientChangedCommand = new DelegateCommand<bool?>(param => { GradientChangedCommandExecute(param); }));

        public ToolBarViewModel ToolBarViewModel
        {
            get => _toolBarViewModel;
            set
            {
                if (_toolBarViewModel == value)
                    return;

                _toolBarViewModel = value;
                RaisePropertyChanged(() => ToolBarViewModel);
            }
        }

        public FrameworkElement ToolbarView
        {
            get => _toolbarView;
            set
            {
                // The same element instance is ignored, so the toolbar content is not rebound.
                if (Equals(_toolbarView, value))
                    return;

                _toolbarView = value;
                RaisePropertyChanged(() => ToolbarView);
            }
        }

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

        public IImageView ImageView
        {
            get => _imageView;
            set
            {
                if (_imageView == value)
                    return;

                _imageView = value;
                RaisePropertyChanged(()=>ImageView);
            }
        }


        public RadialGradientViewModel(IRenderManager renderManager, ILayersManager layersManager, IImageView imageView)
        {
            // A null view throws here, before its ViewModel is read.
            ImageView = imageView ?? throw new ArgumentNullException(nameof(imageView));
            // The image view's DataContext must already be an IImageViewModel when this view model
            // is built.
            _imageViewModel = ImageView.ViewModel;
            // Must be set before Init, because Init builds the toolbar view model from this field.
            _gradientModel = IOContainer.Instance.Resolve<RadialGradientModel>();
            Init();
        }

        private void Init()
        {
            // The application ID picks the toolbar view; any other ID leaves ToolbarView null.
            switch (ApplicationHelper.Instance.AppInfo.ApplicationID)
            {
                case ApplicationIDEnum.Aurora:
                {
                    ToolbarView = new ToolBarRadialGradientAuroraView();
                    break;
                }
                case ApplicationIDEnum.Luminar2018:
                case ApplicationIDEnum.LuminarAI2019:
                {
                    ToolbarView = new ToolBarRadialGradientLuminarView();
                    break;
                }
            }
            // CurrentDispatcher returns the dispatcher of the calling thread and creates one if
            // that thread has none.
            _uiDispatcher = Dispatcher.CurrentDispatcher;
            // Assigned to the field, not the property, so no property change is raised during
            // construction.
            _toolBarViewModel = new ToolBarViewModel(_gradientModel);
        }

        private void GradientChangedCommandExecute(bool? isPreview)
        {
            // Radii are recomputed from the latest sizes on every execution, so the model always
            // gets values that match the current controls and rotation.
            CalculateRatioAndRadiuses(_innerControlSize, _outerControlSize, _screenImageSize);
            _gradientModel.UpdateGradient(_centerPoint, _angleRadians, _innerRadius, _outerRadius, _axesAspectRatio, isPreview);
        }

        private void OnCurrentLayoutChanged()
        {
            ReinitControl();
        }

        private void ReinitControl()
        {
            // If the flag was false it goes true and then false, giving two changes that each
            // reach the model. If it was true, this line makes it false and the next does nothing.
            // Either way it ends false with at least one change.
            IsControlInitialized = !IsControlInitialized;
            IsControlInitialized = false;
            _toolBarViewModel.RedrawMask();
        }

        private void OnPartImageCurrentChanged(ImageVary imageVary)
        {
            // The zoom region goes to the image view model and is cleared to null again in
            // OnNavigateFrom.
            _imageViewModel.PartImageZoom = imageVary;
        }

        private void OnStartDraw(Point point)
        {
            // The first stroke on the image marks the control initialized, which sends true to the
            // model's SetGradientChanged.
            IsControlInitialized = true;
        }

        private void OnDrawing(Point point)
        {
        }

        private void OnStopDraw()
        {
        }

        private IControlSettings CreateControlSettings(IImageDocument imageDocument)
        {
            // Opens fit-to-screen, allows quick compare but not full compare, and routes draw
            // callbacks to the handlers above.
            return new ControlSettings()
            {
                ControlType = NavigationToViewEnum.RadialGradient,
                IsCanQuickCompare = true,
                IsCanCompare = false,

                StartZoomMode = ZoomModeEnum.FitToScreen,
                StartDraw = OnStartDraw,
                StopDraw = OnStopDraw,
                Drawing = OnDrawing
            };
        }

        private void OnMaskVisibilityChanged(bool isMaskVisible)
        {
            // The toolbar's mask visibility is mirrored on the image view model.
            _imageViewModel.IsMaskVisible = isMaskVisible;
        }

        private void OnImageSizeChanged(Size size)
        {
            // Each setter raises a change only when its value differs.
            ImageControlHeight = size.Height;
            ImageControlWidth = size.Width;
        }

        /// <summary>
        /// This version hands on no document: the model works on the open image's composer.
        /// </summary>
        public void OnNavigateTo(IImageDocument document)
        {
            // Handlers are attached before the model's NavigateTo, so events the model raises
            // while navigating are received. Each call must be paired with one OnNavigateFrom, or
            // the handlers run twice.
            _gradientModel.CurrentLayoutChanged += OnCurrentLayoutChanged;
            _gradientModel.PartImageCurrentChanged += OnPartImageCurrentChanged;
            _gradientModel.ImageSizeChanged += OnImageSizeChanged;

            // The toolbar raises this after clearing a mask, so the control is reset here.
            _toolBarViewModel.ReinitControl += ReinitControl;

            _gradientModel.NavigateTo(document);

            // The toolbar returns early on a null document and then neither subscribes nor stores
            // it.
            ToolBarViewModel.OnNavigateTo(document); 

            _imageViewModel.LoadControlSettings(CreateControlSettings(document));
            _toolBarViewModel.MaskVisibilityChanged += OnMaskVisibilityChanged;
        }

        public void OnNavigateFrom()
        {
            // Teardown navigates the model and the toolbar away and resets the image settings
            // before it detaches the handlers.
            _gradientModel.NavigateFrom();

            ToolBarViewModel.OnNavigateFrom();

            _imageViewModel.ResetControlSettings();

            _gradientModel.CurrentLayoutChanged -= OnCurrentLayoutChanged;
            _gradientModel.PartImageCurrentChanged -= OnPartImageCurrentChanged;
            _gradientModel.ImageSizeChanged -= OnImageSizeChanged;

            _toolBarViewModel.ReinitControl -= ReinitControl;

            _toolBarViewModel.MaskVisibilityChanged -= OnMaskVisibilityChanged;
            // Clears the zoom region set by OnPartImageCurrentChanged.
            _imageViewModel.PartImageZoom = null;
        }

        /// <summary>
        /// Example with inner control 300x200, outer 500x400 and screen image 1000x800: unrotated,
        /// inner = 200/2/800 = 0.125, outer = 400/2/800 = 0.25, ratio = 300/200 = 1.5. Turned 90
        /// degrees, inner = 300/2/1000 = 0.15, outer = 0.25, ratio = 200/300 ≈ 0.667. A zero
        /// divisor yields infinity or NaN, not an exception.
        /// </summary>
        private void CalculateRatioAndRadiuses(Size innerControlSize, Size outerControlSize, Size screenImageSize)
        {
            // Only the two quarter turns swap axes; no rotation and a 180-degree turn take the
            // height branch.
            if (_gradientModel.FlipRotateInfo.Angle == FlipRotate.RotationAngle.Rotate90CW ||
                _gradientModel.FlipRotateInfo.Angle == FlipRotate.RotationAngle.Rotate90CCW)
            {
                _innerRadius = (float) (innerControlSize.Width/2/screenImageSize.Width);
                _outerRadius = (float) (outerControlSize.Width/2/screenImageSize.Width);
                _axesAspectRatio = (float) (innerControlSize.Height/innerControlSize.Width);
            }
            else
            {
                _innerRadius = (float) (innerControlSize.Height/2/screenImageSize.Height);
                _outerRadius = (float) (outerControlSize.Height/2/screenImageSize.Height);
                _axesAspectRatio = (float) (innerControlSize.Width/innerControlSize.Height);
            }
        }
    }
}
