/*
 * Backs the single-image preview by building a PreviewImageModel plus zoom and compare view models
 * that share one render manager. It exposes the rendered frame, its size, the context menu items
 * and a background-colour popup flag for binding. Navigating to a document loads the model, the
 * menu and both child view models, then requests a preview. The model answers through the
 * SingleImagePreviewUpdated callback wired in Init. A click handler uses a visual-tree hit test to
 * decide whether the colour popup opens.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Common.Core.Interfaces;
using Common.Core.Interfaces.ImageView;
using Common.ImageView.Models;
using Common.Infrastructure.MenuItems;
using Common.Settings;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Services;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.MVVM.Helper;
using Common.Plugin;
using Luminar.PreviewImage.Models;
using Luminar.PreviewImage.UserControls;
using Prism.Commands;
using static Common.Localizer.Helpers.TranslatorExtension;

namespace Luminar.PreviewImage.ViewModels
{
    class PreviewImageViewModel : ObservableItem, INavigateAware
    {
        #region Fields

        private readonly IContextMenuItemsFactory _contextMenuItemsFactory;
        private readonly PreviewImageModel _model;
        private BitmapFrame _image;
        private BitmapFrame _originalImage;
        private List<ICommonMenuItem> _imageMenuItems;
        private bool _isColorPopupVisible;
        private double _imageHeight;
        private double _imageWidth;
        private bool _isImageProcessingNow;

        #endregion

        #region ApplicationColorList   

        /// <summary>
        /// Built with Translate as its text function.
        /// </summary>
        public BackgroundColorList BackgroundColorList { get; } = new BackgroundColorList(x => Translate(x));

        #endregion

        #region Ctor

        public PreviewImageViewModel(IPreviewManager previewManager, PreviewPredictionService previewPredictionService, IContextMenuItemsFactory contextMenuItemsFactory, IRenderManager renderManager)
        {
            _contextMenuItemsFactory = contextMenuItemsFactory;
            // The model gets no callbacks here. Init assigns them after ZoomImageViewModel exists,
            // because GetSizeView points into it.
            _model = new PreviewImageModel(previewManager, previewPredictionService, renderManager);
            ZoomImageViewModel = new ZoomImageViewModel(renderManager);
            CompareVisibilityViewModel = new CompareVisibilityViewModel(renderManager);

            // Must run after both child view models are created.
            Init();
        }
        #endregion

        #region Bindings

        public List<ICommonMenuItem> ImageMenuItems
        {
            get => _imageMenuItems;
            set
            {
                if (_imageMenuItems != value)
                {
                    _imageMenuItems = value;
                    RaisePropertyChanged(() => ImageMenuItems);
                }
            }
        }

        public bool IsColorPopupVisible
        {
            get => _isColorPopupVisible;
            set
            {
                if (_isColorPopupVisible != value)
                {
                    _isColorPopupVisible = value;
                    RaisePropertyChanged(() => IsColorPopupVisible);
                }
            }
        }

        public BitmapFrame Image
        {
            get => _image;

            set
            {
                if (_image != value)
                {
                    _image = value;
                    RaisePropertyChanged(() => Image);
                }
            }
        }

        public BitmapFrame OriginalImage
        {
            get => _originalImage;
            set
            {
                // Assigned and announced on every set, even when the same frame is given again.
                _originalImage = value;
                RaisePropertyChanged(() => OriginalImage);
            }
        }

        public double ImageWidth
        {
            get => _imageWidth;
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
            get => _imageHeight;
            set
            {
                if (_imageHeight != value)
                {
                    _imageHeight = value;
                    RaisePropertyChanged(() => ImageHeight);
                }
            }
        }

        public bool IsImageProcessingNow
        {
            get => _isImageProcessingNow;
            set
            {
                if (_isImageProcessingNow != value)
                {
                    _isImageProcessingNow = value;
                    RaisePropertyChanged(() => IsImageProcessingNow);
                }
            }
        }

        public CompareVisibilityViewModel CompareVisibilityViewModel { get; }

        public ZoomImageViewModel ZoomImageViewModel { get; }

        public DelegateCommand<MouseButtonEventArgs> ShowPopupCommand => new DelegateCommand<MouseButtonEventArgs>(OnShowPopup);
        #endregion


        #region Public

        public void OnNavigateTo(IImageDocument document)
        {
            // Models, menu items and child view models are all loaded before RequestPreview, so
            // everything the preview callback touches is in place before a preview is asked for.
            _model.LoadModel();
            ImageMenuItems = _contextMenuItemsFactory.GetContextMenuItems();
            ZoomImageViewModel.LoadModel();
            // This view allows both compare and quick compare.
            CompareVisibilityViewModel.LoadControlSettings(new ControlSettings()
            {
                IsCanCompare = true,
                IsCanQuickCompare = true,
            });

            _model?.RequestPreview();
        }

        /// <summary>
        /// Undoes the zoom load and the compare settings from OnNavigateTo; the preview model is
        /// not unloaded here.
        /// </summary>
        public void OnNavigateFrom()
        {
            ZoomImageViewModel.UnloadModel();
            CompareVisibilityViewModel.ResetControlSettings();
        }
        #endregion

        #region Private
        private void Init()
        {
            // The model calls back with each new preview and asks the zoom view model for the
            // available view size.
            _model.SingleImagePreviewUpdated = OnSingleImagePreviewUpdated;
            _model.GetSizeView = ZoomImageViewModel.OnGetSizeView;
        }

        /// <summary>
        /// A null frame still clears Image, but the size values and zoom state stay as they were.
        /// </summary>
        private void OnSingleImagePreviewUpdated(BitmapFrame bitmapSource, System.Drawing.Size imageSize)
        {
            Image = bitmapSource;

            if (bitmapSource == null)
            {
                return;
            }

            // The size from the model goes to zoom, as ImagePixelSize, before the bound width and
            // height change.
            ZoomImageViewModel.SetActualPreviewSize(imageSize);

            // BitmapSource Height and Width are in device-independent units, which can differ from
            // imageSize.
            ImageHeight = bitmapSource.Height;
            ImageWidth = bitmapSource.Width;
        }

        /// <summary>
        /// Returns true only when the click lands on the Image inside a FitToScreenPreview found
        /// under the UserControl that holds the click source. If any of these is not found, the
        /// result is false.
        /// </summary>
        private bool IsClickOverImage(MouseButtonEventArgs args)
        {
            var overImage = false;

            var viewControl = UIHelper.FindParent<System.Windows.Controls.UserControl>(args.Source as DependencyObject);

            if (viewControl != null)
            {
                var fitToScreenControl = UIHelper.FindChild<FitToScreenPreview>(viewControl);
                if (fitToScreenControl != null)
                {
                    var image = UIHelper.FindChild<System.Windows.Controls.Image>(fitToScreenControl);
                    if (image != null)
                    {
                        // A hit test at the click point, in the image's own coordinates, is
                        // non-null only when the point falls on the image's rendered area.
                        overImage = VisualTreeHelper.HitTest(image, args.GetPosition(image)) != null;
                    }
                }
            }

            return overImage;
        }


        /// <summary>
        /// In plugin mode any such click opens the popup; otherwise only a click that misses the
        /// image does. The event is marked handled only when the popup opens, so clicks on the
        /// image go on to other handlers.
        /// </summary>
        private void OnShowPopup(MouseButtonEventArgs args)
        {
            var isPluginMode = PluginManager.Instance.IsPluginMode;
            IsColorPopupVisible = isPluginMode || !IsClickOverImage(args);
            args.Handled = IsColorPopupVisible;
        }
        #endregion
    }
}
