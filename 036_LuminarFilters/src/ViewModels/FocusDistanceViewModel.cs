/*
 * Holds the focus-distance filter's bindable state and turns the focus control's command calls
 * into events. A DepthMaskModel built from the composer storage reports new mask bitmaps, which
 * are stored in DepthMaskImage before DepthMaskGenerated is raised. The preview and commit
 * commands set IsUpdatingFromControl to true or false before they raise
 * DistancePreviewValueChanged or DistanceValueChanged, so handlers can tell a drag still in
 * progress from a final value.
 */
using System;
using Common.Infrastructure.ImageProcessing;
using Luminar.Filters.Models;
using Luminar.Filters.ViewModels.Base;
using Prism.Commands;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Luminar.Filters.ViewModels
{
    public class FocusDistanceViewModel : BaseFilterItem
    {
        private readonly DepthMaskModel _depthMaskModel;


        private BitmapSource _depthMaskImage;
        private double _distance;
        private Color _color;
        private double _amount;

        public BitmapSource DepthMaskImage
        {
            get => _depthMaskImage;
            set => SetProperty(ref _depthMaskImage, value);
        }

        private double _defaultCenter;
        public double DefaultCenter
        {
            get => _defaultCenter;
            set => SetProperty(ref _defaultCenter, value);
        }

        public double Distance
        {
            get => _distance;
            set => SetProperty(ref _distance, value);
        }

        public Color Color
        {
            get => _color;
            set => SetProperty(ref _color, value);
        }

        public double Amount
        {
            get => _amount;
            set => SetProperty(ref _amount, value);
        }

        public event Action DepthValueChanged;
        public event Action<object> DepthPreviewValueChanged;
        public event Action DistanceValueChanged;
        public event Action<object> DistancePreviewValueChanged;
        public event Action DepthMaskGenerated;

        private DelegateCommand _distanceValueChangedCommand;
        /// <summary>
        /// Created on first access and cached, so every binding gets the same instance. It takes no
        /// parameter, so any value the control passes is dropped and DistanceValueChanged carries
        /// none.
        /// </summary>
        public DelegateCommand DistanceValueChangedCommand =>
            _distanceValueChangedCommand ?? (_distanceValueChangedCommand = new DelegateCommand(DistanceValueChangedExecute));

        private DelegateCommand<object> _distancePreviewValueChangedCommand;
        public DelegateCommand<object> DistancePreviewValueChangedCommand =>
            _distancePreviewValueChangedCommand ?? (_distancePreviewValueChangedCommand = new DelegateCommand<object>(DistancePreviewValueChangedExecute));

        /// <summary>
        /// Set to true by a preview and back to false by the next commit, each time before the
        /// event is raised.
        /// </summary>
        public bool IsUpdatingFromControl { get; set; }

        public FocusDistanceViewModel(FilterModel filterModel,
                               IImageComposerStorage composerStorage)
        {
            _depthMaskModel = new DepthMaskModel(composerStorage);
            _depthMaskModel.DepthMaskChanged += OnDepthMaskChanged;
        }

        private void OnDepthMaskChanged(BitmapSource image)
        {
            // The image is stored first, so DepthMaskGenerated handlers read the new
            // DepthMaskImage.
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
