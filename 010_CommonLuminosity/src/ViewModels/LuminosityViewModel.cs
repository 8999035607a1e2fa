/*
 * Connects the luminosity view to its model. On navigation in, it subscribes to mask-visibility
 * and image-size events, loads the control settings with the cross cursor into the image view
 * model and sizes the control; navigation out undoes these steps. A left click arrives through
 * PointSelectedCommand and is checked to fall inside the rendered image. It is then converted to a
 * pixel in the original orientation through RenderManager.ImageState and handed to the model to
 * pick luminosity settings. The properties marked [Dependency] are filled after construction, so
 * they are still unset inside the constructor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.Interfaces.ImageView;
using Common.ImageView.Models;
using Common.Luminosity.Models;
using Common.Infrastructure;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces.Cursors;
using Common.MVVM;
using Common.MVVM.Helper;

using Prism.Commands;

using Unity;

namespace Common.Luminosity.ViewModels
{
    /// <summary>
    /// Luminosity view model
    /// </summary>
    public class LuminosityViewModel : ObservableItem, INavigateAwareExtended
    {
        #region Private fields

        private Size _innerControlSize;
        private Size _outerControlSize;
        private Size _screenImageSize;
        private double _imageControlWidth;
        private double _imageControlHeight;
        private IImageView _imageView;
        /// <summary>
        /// Taken from the image view at construction; navigation uses it for control settings, mask
        /// visibility and zoom.
        /// </summary>
        private readonly IImageViewModel _imageViewModel;

        /// <summary>
        /// Created on first access of PointSelectedCommand.
        /// </summary>
        private DelegateCommand<MouseButtonEventArgs> _pointSelectedCommand;

        #endregion

        #region Public properties

        /// <summary>
        /// Settings view model
        /// </summary>
        [Dependency]
        public LuminositySettingsViewModel SettingsViewModel { get; set; }

        /// <summary>
        /// Model
        /// </summary>
        [Dependency]
        public ILuminosityModel Model { get; set; }

        /// <summary>
        /// Render manager
        /// </summary>
        [Dependency]
        public IRenderManager RenderManager { get; set; }

        /// <summary>
        /// Inner image size
        /// </summary>
        public Size InnerControlSize
        {
            get => _innerControlSize;
            set => SetProperty(ref _innerControlSize, value);
        }

        /// <summary>
        /// Outer image size
        /// </summary>
        public Size OuterControlSize
        {
            get => _outerControlSize;
            set => SetProperty(ref _outerControlSize, value);
        }

        /// <summary>
        /// Full image size
        /// </summary>
        public Size ScreenImageSize
        {
            get => _screenImageSize;
            set => SetProperty(ref _screenImageSize, value);
        }

        /// <summary>
        /// Editor image control width
        /// </summary>
        public double ImageControlWidth
        {
            get => _imageControlWidth;
            set => SetProperty(ref _imageControlWidth, value);
        }

        /// <summary>
        /// Editor image control height
        /// </summary>
        public double ImageControlHeight
        {
            get => _imageControlHeight;
            set => SetProperty(ref _imageControlHeight, value);
        }

        /// <summary>
        /// Image view
        /// </summary>
        public IImageView ImageView
        {
            get => _imageView;
            set => SetProperty(ref _imageView, value);
        }

        /// <summary>
        /// Point selected command
        /// </summary>
        public DelegateCommand<MouseButtonEventArgs> PointSelectedCommand => _pointSelectedCommand ?? (_pointSelectedCommand = new DelegateCommand<MouseButtonEventArgs>(PointSelectedCommandExecute));

        #endregion

        public LuminosityViewModel(IImageView imageView)
        {
            // imageView cannot be null here, because its ViewModel is read on the next line.
            ImageView = imageView.OrThrowIfNull(nameof(imageView));
            _imageViewModel = imageView.ViewModel;
        }

        #region INavigateAwareExtended implementation

        /// <summary>
        /// Call if navigation to this object
        /// </summary>
        public void OnNavigateTo()
        {
            // The handlers are attached before Model.OnNavigateTo runs. The size is also read once
            // directly, so the control is sized even if no ImageSizeChanged event follows.
            SettingsViewModel.MaskVisibilityChanged += OnMaskVisibilityChanged;
            Model.ImageSizeChanged += UpdateControlSize;
            Model.OnNavigateTo();
            SettingsViewModel.OnNavigateTo();
            _imageViewModel.LoadControlSettings(CreateControlSettings());
            UpdateControlSize(Model.GetImageSize());
        }

        /// <summary>
        /// Call if navigation from this object
        /// </summary>
        /// <param name="destinationMode">Destination navigation mode</param>
        public void OnNavigateFrom(NavigationToViewEnum destinationMode)
        {
            // Each handler added in OnNavigateTo is removed here, so repeated visits don't stack
            // handlers.
            Model.OnNavigateFrom(destinationMode);
            SettingsViewModel.OnNavigateFrom();
            _imageViewModel.ResetControlSettings();
            Model.ImageSizeChanged -= UpdateControlSize;
            SettingsViewModel.MaskVisibilityChanged -= OnMaskVisibilityChanged;
            _imageViewModel.PartImageZoom = null;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Quick compare is allowed and split compare is not, in line with the QuickCompareEnabled
        /// event the model publishes.
        /// </summary>
        private IControlSettings CreateControlSettings() => new ControlSettings(new LuminosityPickerCursor())
        {
            ControlType = NavigationToViewEnum.Luminosity,
            IsCanQuickCompare = true,
            IsCanSplitCompare = false
        };

        private void OnMaskVisibilityChanged(bool isMaskVisible) => _imageViewModel.IsMaskVisible = isMaskVisible;

        /// <summary>
        /// The width and height are copied to bound properties, which notify the view through
        /// SetProperty.
        /// </summary>
        private void UpdateControlSize(Size size)
        {
            ImageControlHeight = size.Height;
            ImageControlWidth = size.Width;
        }

        private void PointSelectedCommandExecute(MouseButtonEventArgs args)
        {
            // Clicks already handled are ignored, as are clicks when the view is not a
            // ContentControl, has no Image child, or no image state exists.
            if (args.Handled)
                return;

            var view = ImageView as ContentControl;
            if (view is null)
                return;

            var image = UIHelper.FindChild<Image>(view);
            if (image is null || RenderManager.ImageState is null)
                return;

            var point = args.GetPosition(image);
            if (image is null)
                return;

            // Clicks outside the rendered image are ignored. Example: with a RenderSize of
            // 800x600, the point (810, 20) is rejected.
            if (!new Rect(image.RenderSize).Contains(point))
                return;

            // Control coordinates become pixel coordinates, then flip and rotation are undone, so
            // the model receives a point in the original image orientation.
            var imagePoint = RenderManager.ImageState.GetImagePointInPixel(point);
            var imagePointOriginalScale = RenderManager.ImageState.GetFlipRotatePixel(imagePoint);
            Model.CalculateLuminositySettings(imagePointOriginalScale);

        }

        #endregion
    }
}
