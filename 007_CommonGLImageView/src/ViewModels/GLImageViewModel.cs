/*
 * Binds the GL image control to a GLImageModel. It exposes the current and original images, the
 * image size and orientation, and the grid-line, processing and mask flags as bindable properties.
 * It owns the zoom, compare-visibility and brush view models, each built from the same render
 * manager. LoadControlSettings stores the settings, attaches handlers to the image and processing
 * models, flips UpdateControlTrigger, and loads each child before the image model.
 * ResetControlSettings unloads the image model first, then the children, flips ClearMaskTrigger
 * and detaches the handlers. ShowPopupCommand decides whether a click opens the color popup.
 */
using System.Drawing;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Common.Core.Commands;
using Common.Core.DataModels;
using Common.Core.Events;
using Common.Core.Interfaces;
using Common.Core.Interfaces.ImageView;
using Common.GLImageView.Models;
using Luminar.PreviewImage.ViewModels;
using Prism.Commands;
using Common.Settings;
using Common.GLImageView.UserControls;
using Common.MVVM.Helper;
using System.Windows.Media;
using Common.Plugin;
using Common.Infrastructure.ApplicationEnvironment;
using MiplWrapper;
using Common.Infrastructure.Enums;
using Common.Localizer.Helpers;
using Size = System.Drawing.Size;

namespace Common.GLImageView.ViewModels
{
    public class GLImageViewModel : MVVM.ObservableItem, IImageViewModel
    {
        #region Fields

        private const double MinCompareSideShift = 86;

        private ICompareVisibilityViewModel _compareVisibilityViewModel;
        private IZoomImageViewModel _zoomImageViewModel;
        private bool _isColorPopupVisible;
        private bool _isPopupVisible;
        /// <summary>
        /// Non-null between a load with settings and ResetControlSettings; the view reads its
        /// StartDraw to decide whether left-button drags go to the brush.
        /// </summary>
        private IControlSettings _controlSettings;
        private ImageVary _glImageOriginal;
        private bool _isGridLinesVisible;
        private ImageOrientationEnum _imageOrientation;
        private ImageVary _glImage;

        private double _imageWidth;

        private double _imageHeight;
        private bool _isImageProcessingNow;
        private Size _imageSize;

        private GLImageModel _imageModel;
        /// <summary>
        /// The two triggers are toggled rather than set: each load flips UpdateControlTrigger and
        /// each reset flips ClearMaskTrigger, so every call changes the value and raises
        /// PropertyChanged, which the setter would suppress for an unchanged value.
        /// </summary>
        private bool _updateControlTrigger;
        private bool _clearMaskTrigger;
        /// <summary>
        /// Created once in Init, so the subscription in Subscribe and the removal in Unsubscribe
        /// act on the same instance.
        /// </summary>
        private ProcessingStateModel _processingStateModel;

        private DelegateCommand<MouseButtonEventArgs> _showPopupCommand;
        private ImageVary _partImageZoom;

        private bool _isMaskVisible;
        private bool _isFillEmptyMask;
        #endregion

        #region Constructors

        public GLImageViewModel(IRenderManager renderManager, IDispatcher dispatcher)
        {
            // BackgroundColorList is built inside the dispatcher's Invoke with entry names passed
            // through the translator; the models below are created directly on the calling thread.
            dispatcher.Invoke(() =>
            {
                BackgroundColorList = new BackgroundColorList(x => TranslatorExtension.Translate(x));
            });
            _imageModel = new GLImageModel(renderManager);
            _zoomImageViewModel = new ZoomImageViewModel(renderManager);
            _compareVisibilityViewModel = new CompareVisibilityViewModel(renderManager);
            BrushViewModel = new BrushViewModel(renderManager);

            // Init must come after the models are created, since it wires the image model's
            // DocumentContentChanged callback.
            Init();
        }

        #region Properties

        public bool IsColorPopupVisible
        {
            get { return _isColorPopupVisible; }
            set
            {
                if (_isColorPopupVisible != value)
                {
                    _isColorPopupVisible = value;
                    RaisePropertyChanged(() => IsColorPopupVisible);
                }
            }
        }

        public bool IsPopupVisible
        {
            get { return _isPopupVisible; }
            set
            {
                if (_isPopupVisible != value)
                {
                    _isPopupVisible = value;
                    RaisePropertyChanged(() => IsPopupVisible);
                }
            }
        }

        public bool IsGridLinesVisible
        {
            get { return _isGridLinesVisible; }
            set
            {
                if (_isGridLinesVisible != value)
                {
                    _isGridLinesVisible = value;
                    RaisePropertyChanged(() => IsGridLinesVisible);
                }
            }
        }

        public ImageOrientationEnum ImageOrientation
        {
            get { return _imageOrientation; }
            set
            {
                if (_imageOrientation != value)
                {
                    _imageOrientation = value;
                    RaisePropertyChanged(() => ImageOrientation);
                }
            }
        }

        public Size ImageSize
        {
            get { return _imageSize; }
            set
            {
                if (_imageSize != value)
                {
                    _imageSize = value;
                    RaisePropertyChanged(() => ImageSize);
                }
            }
        }

        public double ImageWidth
        {
            get { return _imageWidth; }
            set
            {
                if (_imageWidth != value)
                {
                    _imageWidth = value;
                    RaisePropertyChanged(() => ImageWidth);
                }
            }
        }

        public double ImageHeight
        {
            get { return _imageHeight; }
            set
            {
                if (_imageHeight != value)
                {
                    _imageHeight = value;
                    RaisePropertyChanged(() => ImageHeight);
                }
            }
        }

        public ImageVary GLImageOriginal
        {
            get { return _glImageOriginal; }
            set
            {
                if (_glImageOriginal != value)
                {
                    _glImageOriginal = value;
                    RaisePropertyChanged(() => GLImageOriginal);
                }
            }
        }

        public ImageVary GLImage
        {
            get { return _glImage; }
            set
            {
                if (_glImage != value)
                {
                    _glImage = value;
                    RaisePropertyChanged(() => GLImage);
                }
            }
        }

        public bool IsImageProcessingNow
        {
            get { return _isImageProcessingNow; }
            set
            {
                if (_isImageProcessingNow != value)
                {
                    _isImageProcessingNow = value;
                    RaisePropertyChanged(() => IsImageProcessingNow);
                }
            }
        }

        public ICompareVisibilityViewModel CompareVisibilityViewModel
        {
            get { return _compareVisibilityViewModel; }
            set
            {
                if (_compareVisibilityViewModel != value)
                {
                    _compareVisibilityViewModel = value;
                    RaisePropertyChanged(() => CompareVisibilityViewModel);
                }
            }
        }

        public IZoomImageViewModel ZoomImageViewModel
        {
            get { return _zoomImageViewModel; }
            set
            {
                if (_zoomImageViewModel != value)
                {
                    _zoomImageViewModel = value;
                    RaisePropertyChanged(() => ZoomImageViewModel);
                }
            }
        }

        public bool UpdateControlTrigger
        {
            get { return _updateControlTrigger; }
            set
            {
                if (_updateControlTrigger != value)
                {
                    _updateControlTrigger = value;
                    RaisePropertyChanged(() => UpdateControlTrigger);
                }
            }
        }

        public bool ClearMaskTrigger
        {
            get { return _clearMaskTrigger; }
            set
            {
                if (_clearMaskTrigger != value)
                {
                    _clearMaskTrigger = value;
                    RaisePropertyChanged(() => ClearMaskTrigger);
                }
            }
        }

        public ImageVary PartImageZoom
        {
            get { return _partImageZoom; }
            set
            {
                if (_partImageZoom != value)
                {
                    _partImageZoom = value;
                    RaisePropertyChanged(() => PartImageZoom);
                }
            }
        }

        public bool IsMaskVisible
        {
            get { return _isMaskVisible; }
            set
            {
                if (_isMaskVisible != value)
                {
                    _isMaskVisible = value;
                    RaisePropertyChanged(() => IsMaskVisible);
                }
            }
        }

        public bool IsFillEmptyMask
        {
            get { return _isFillEmptyMask; }
            set
            {
                if (_isFillEmptyMask != value)
                {
                    _isFillEmptyMask = value;
                    RaisePropertyChanged(() => IsFillEmptyMask);
                }
            }
        }
        #endregion

        #endregion
        #region Properties

        public IControlSettings ControlSettings
        {
            get { return _controlSettings; }
            set
            {
                if (_controlSettings != value)
                {
                    _controlSettings = value;
                    RaisePropertyChanged(() => ControlSettings);
                }
            }
        }

        public BackgroundColorList BackgroundColorList { get; private set; }

        /// <summary>
        /// Turns the mouse's drags over the image into the strokes of the loaded settings.
        /// </summary>
        public BrushViewModel BrushViewModel { get; }

        public DelegateCommand<MouseButtonEventArgs> ShowPopupCommand
        {
            // Created on first read and then reused, so every binding gets the same command
            // instance.
            get { return _showPopupCommand ?? (_showPopupCommand = new DelegateCommand<MouseButtonEventArgs>(OnShowPopup)); }
        }
        #endregion

        #region IImageViewModel Implementation

        /// <summary>
        /// The four IImageViewModel members below return null and ignore assignments; images reach
        /// the view through GLImage and GLImageOriginal instead.
        /// </summary>
        public IBackgroundColorViewModel BackgroundColorViewModel
        {
            get { return null; }
            set { }
        }

        public BitmapSource Image
        {
            get { return null; }
            set { }
        }

        public BitmapSource OriginalImage
        {
            get { return null; }
            set { }
        }

        public BitmapSource WritableImage
        {
            get { return null; }
            set { }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Loads the control settings.
        /// </summary>
        /// <param name="controlSettings">Control settings.</param>
        public void LoadControlSettings(IControlSettings controlSettings)
        {
            ControlSettings = controlSettings;

            SetUpDocumentAndSettings(controlSettings);
        }

        /// <summary>
        /// Sets up document and settings.
        /// </summary>
        /// <param name="controlSettings">Control settings.</param>
        private void SetUpDocumentAndSettings(IControlSettings controlSettings)
        {
            // Null settings skip all loading, but ControlSettings has already been set to null by
            // then, so the children keep whatever they loaded before.
            if (controlSettings == null)
            {
                return;
            }

            // Handlers are attached before the image model loads, so images, size and orientation
            // raised while it loads reach the bound properties.
            Subscribe();

            UpdateControlTrigger = !UpdateControlTrigger;

            _zoomImageViewModel.LoadControlSettings(controlSettings);

            _compareVisibilityViewModel.LoadControlSettings(controlSettings);

            BrushViewModel.LoadControlSettings(controlSettings);

            _imageModel.LoadModel();
        }

        /// <summary>
        /// Resets the control settings.
        /// </summary>
        public void ResetControlSettings()
        {
            _imageModel.UnloadModel();

            _zoomImageViewModel.ResetControlSettings();

            _compareVisibilityViewModel.ResetControlSettings();

            BrushViewModel.ResetControlSettings();
            // Cleared after the children reset; with no settings, the view stops routing drags to
            // the brush.
            ControlSettings = null;

            ClearMaskTrigger = !ClearMaskTrigger;

            Unsubscribe();
        }
        #endregion

        #region Global Events Handling

        private void Init()
        {
            // Assigned rather than added, so this single callback stays for the object's life;
            // every document content change refreshes the zoom view model's current values.
            _imageModel.DocumentContentChanged = OnDocumentContentChanged;

            _processingStateModel = new ProcessingStateModel();

            _isGridLinesVisible = false;
        }

        private void OnDocumentContentChanged()
        {
            _zoomImageViewModel.SetCurrentValues();
        }

        private void Subscribe()
        {
            _imageModel.ImageCurrentChanged += OnImageCurrentChanged;
            _imageModel.ImageOriginalChanged += OnImageOriginalChanged;
            // ImageSizeChanged is a delegate assigned directly, so Unsubscribe sets it to null
            // instead of removing a handler.
            _imageModel.ImageSizeChanged = ImageSizeChanged;
            _imageModel.ImageOrientationChanged += OnImageOrientationChanged;
            _imageModel.GridLinesVisibilityChanged += OnGridLinesVisibilityChanged;
            _processingStateModel.ImageProcessingStateChanged += OnImageProcessingStateChanged;
        }

        private void OnGridLinesVisibilityChanged(bool isGridLinesVisible)
        {
            IsGridLinesVisible = isGridLinesVisible;
        }

        private void Unsubscribe()
        {
            _imageModel.ImageCurrentChanged -= OnImageCurrentChanged;
            _imageModel.ImageOriginalChanged -= OnImageOriginalChanged;
            _imageModel.ImageOrientationChanged -= OnImageOrientationChanged;
            _imageModel.ImageSizeChanged = null;
            _processingStateModel.ImageProcessingStateChanged -= OnImageProcessingStateChanged;
            _imageModel.GridLinesVisibilityChanged -= OnGridLinesVisibilityChanged;
        }

        /// <summary>
        /// Example: a size of 6000 by 4000 sets ImageWidth to 6000, ImageHeight to 4000 and
        /// ImageSize, each raising PropertyChanged only if its value changed.
        /// </summary>
        private void ImageSizeChanged(Size size)
        {
            ImageWidth = size.Width;
            ImageHeight = size.Height;
            ImageSize = size;
        }

        private void OnImageOrientationChanged(ImageOrientationEnum imageOrientation)
        {
            ImageOrientation = imageOrientation;
        }

        private void OnImageCurrentChanged(ImageVary image)
        {
            GLImage = image;
        }

        private void OnImageOriginalChanged(ImageVary image)
        {
            GLImageOriginal = image;
        }

        private void OnImageProcessingStateChanged(bool isProcessing)
        {
            IsImageProcessingNow = isProcessing;
        }

        #endregion

        /// <summary>
        /// Finds the UserControl enclosing the click source, then the GLImageControl inside it, and
        /// hit-tests the click point in that control's coordinates. Returns false if either lookup
        /// fails or the hit test finds nothing.
        /// </summary>
        private bool IsClickOverImage(MouseButtonEventArgs args)
        {
            bool isClickOverImage = false;

            var userController = UIHelper.FindParent<System.Windows.Controls.UserControl>(args.Source as DependencyObject);
            if (userController != null)
            {
                var child = UIHelper.FindChild<GLImageControl>(userController);
                if (child != null)
                {
                    isClickOverImage = VisualTreeHelper.HitTest(child, args.GetPosition(child)) != null;
                }
            }

            return isClickOverImage;
        }

        /// <summary>
        /// In plugin mode the popup always opens; otherwise it opens only for clicks outside the
        /// image. The event is marked handled exactly when the popup opens, so a click over the
        /// image outside plugin mode hides the popup and lets the event continue.
        /// </summary>
        private void OnShowPopup(MouseButtonEventArgs args)
        {
            var isPluginMode = PluginManager.Instance.IsPluginMode;
            IsColorPopupVisible = isPluginMode || !IsClickOverImage(args);
            args.Handled = IsColorPopupVisible;
        }
    }
}
