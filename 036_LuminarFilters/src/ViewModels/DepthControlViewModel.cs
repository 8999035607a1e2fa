using System;
using System.Windows.Media.Imaging;
using Common.Infrastructure.ImageProcessing;
using Luminar.Filters.Models;
using Luminar.Filters.ViewModels.Base;
using Prism.Commands;

namespace Luminar.Filters.ViewModels
{
    /// <summary>
    /// The distance control drawn over the image's depth mask: the distance from the camera at
    /// which an effect starts, between its minimum and maximum. Preview events fire while the
    /// control moves, the value-changed event once the value is let go.
    /// </summary>
    public class DepthControlViewModel : BaseFilterItem, IDisposable
    {
        private readonly DepthMaskModel _depthMaskModel;
        private BitmapSource _depthMaskImage;
        private double _distance;
        private double _amount;
        private double _minimum;
        private double _maximum;
        private double _defaultDistance;
        private DelegateCommand _distanceValueChangedCommand;
        private DelegateCommand<object> _distancePreviewValueChangedCommand;

        public DepthControlViewModel(FilterModel filterModel, IImageComposerStorage composerStorage)
        {
            _depthMaskModel = new DepthMaskModel(composerStorage);
            _depthMaskModel.DepthMaskChanged += OnDepthMaskChanged;
        }

        public event Action DistanceValueChanged;
        public event Action<object> DistancePreviewValueChanged;
        public event Action DepthMaskGenerated;

        public BitmapSource DepthMaskImage
        {
            get => _depthMaskImage;
            set => SetProperty(ref _depthMaskImage, value);
        }

        public double Distance
        {
            get => _distance;
            set => SetProperty(ref _distance, value);
        }

        /// <summary>
        /// How strong the effect is, in percent.
        /// </summary>
        public double Amount
        {
            get => _amount;
            set => SetProperty(ref _amount, value);
        }

        public double Minimum
        {
            get => _minimum;
            set => SetProperty(ref _minimum, value);
        }

        public double Maximum
        {
            get => _maximum;
            set => SetProperty(ref _maximum, value);
        }

        public double DefaultDistance
        {
            get => _defaultDistance;
            set => SetProperty(ref _defaultDistance, value);
        }

        /// <summary>
        /// True while preview values come in, false once a value is let go.
        /// </summary>
        public bool IsUpdatingFromControl { get; set; }

        public DelegateCommand DistanceValueChangedCommand =>
            _distanceValueChangedCommand ??= new DelegateCommand(DistanceValueChangedExecute);

        public DelegateCommand<object> DistancePreviewValueChangedCommand =>
            _distancePreviewValueChangedCommand ??= new DelegateCommand<object>(DistancePreviewValueChangedExecute);

        public void Dispose()
        {
            _depthMaskModel.DepthMaskChanged -= OnDepthMaskChanged;
        }

        private void OnDepthMaskChanged(BitmapSource image)
        {
            DepthMaskImage = image;
            DepthMaskGenerated?.Invoke();
        }

        private void DistanceValueChangedExecute()
        {
            IsUpdatingFromControl = false;
            DistanceValueChanged?.Invoke();
        }

        private void DistancePreviewValueChangedExecute(object value)
        {
            IsUpdatingFromControl = true;
            DistancePreviewValueChanged?.Invoke(value);
        }
    }
}
