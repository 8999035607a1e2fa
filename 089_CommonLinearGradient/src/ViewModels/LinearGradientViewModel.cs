using System.Windows;
using Common.Core.Interfaces;
using Common.Core.Interfaces.ImageView;
using Common.ImageView.Models;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.LinearGradient.Models;
using Common.MVVM;
using Prism.Commands;

namespace Common.LinearGradient.ViewModels
{
    /// <summary>
    /// The linear gradient mask mode over the image view: the gradient tool, as large as the
    /// shown image, places the gradient's line, turns it and sets its blend with its handles; a
    /// drag previews it and the release applies it.
    /// </summary>
    public class LinearGradientViewModel : ObservableItem, INavigateAwareExtended
    {
        /// <summary>
        /// The blend on each side of the gradient's line, a fraction of the image's height, until
        /// the tool's handle sets another.
        /// </summary>
        public const double DefaultBlendDistance = 0.25;

        private readonly LinearGradientModel _model;
        private readonly LinearGradientSettingsViewModel _settingsViewModel;
        private readonly IImageViewModel _imageViewModel;
        private Point _centerPoint = new Point(0.5, 0.5);
        private double _rotation;
        private double _blendDistance = DefaultBlendDistance;
        private double _imageControlWidth;
        private double _imageControlHeight;
        private DelegateCommand<bool?> _gradientChangedCommand;

        public LinearGradientViewModel(IImageView imageView, LinearGradientModel model, LinearGradientSettingsViewModel settingsViewModel)
        {
            ImageView = imageView.OrThrowIfNull(nameof(imageView));
            _imageViewModel = imageView.ViewModel;
            _model = model;
            _settingsViewModel = settingsViewModel;
        }

        public IImageView ImageView { get; }

        public Point CenterPoint
        {
            get => _centerPoint;
            set => SetProperty(ref _centerPoint, value);
        }

        /// <summary>
        /// The line's turn, in degrees.
        /// </summary>
        public double Rotation
        {
            get => _rotation;
            set => SetProperty(ref _rotation, value);
        }

        public double BlendDistance
        {
            get => _blendDistance;
            set => SetProperty(ref _blendDistance, value);
        }

        public double ImageControlWidth
        {
            get => _imageControlWidth;
            set => SetProperty(ref _imageControlWidth, value);
        }

        public double ImageControlHeight
        {
            get => _imageControlHeight;
            set => SetProperty(ref _imageControlHeight, value);
        }

        /// <summary>
        /// The handle passes true for a preview while dragging, false on release.
        /// </summary>
        public DelegateCommand<bool?> GradientChangedCommand => _gradientChangedCommand ??= new DelegateCommand<bool?>(
            isPreview => _model.ApplyGradient(CenterPoint, Rotation, BlendDistance, isPreview == true));

        public void OnNavigateTo()
        {
            _settingsViewModel.MaskVisibilityChanged += OnMaskVisibilityChanged;
            _model.ImageSizeChanged += UpdateControlSize;
            _model.OnNavigateTo();
            _settingsViewModel.OnNavigateTo();
            _imageViewModel.LoadControlSettings(new ControlSettings
            {
                ControlType = NavigationToViewEnum.GradientMask,
                IsCanQuickCompare = true,
                IsCanSplitCompare = false
            });
            UpdateControlSize(_model.GetImageSize());
        }

        public void OnNavigateFrom(NavigationToViewEnum destinationMode)
        {
            _model.OnNavigateFrom(destinationMode);
            _settingsViewModel.OnNavigateFrom();
            _imageViewModel.ResetControlSettings();
            _model.ImageSizeChanged -= UpdateControlSize;
            _settingsViewModel.MaskVisibilityChanged -= OnMaskVisibilityChanged;
        }

        private void UpdateControlSize(Size size)
        {
            ImageControlWidth = size.IsEmpty ? 0 : size.Width;
            ImageControlHeight = size.IsEmpty ? 0 : size.Height;
        }

        private void OnMaskVisibilityChanged(bool isMaskVisible)
        {
            _imageViewModel.IsMaskVisible = isMaskVisible;
        }
    }
}
