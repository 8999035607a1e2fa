using System.Collections.Generic;
using System.Windows;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Interfaces.ImageView;
using Common.Filters.Events;
using Common.ImageView.Models;
using Common.Infrastructure.Enums;
using Common.MVVM;
using Luminar.Filters.Models;
using Prism.Commands;
using Prism.Events;

namespace Common.PlaceCenter.ViewModels
{
    /// <summary>
    /// The mode that places a filter's centre on the image view: a handle over the image, at the
    /// filter's X and Y effects (fractions of the image). The filter comes with the mode's event,
    /// which its button publishes once the mode is shown; a change of the centre made elsewhere
    /// (a slider, undo) comes with the centre's event, where the filter has one. A drag of the
    /// handle shows the centre, and its release stores both values as one history step.
    /// </summary>
    public class PlaceCenterModeViewModel : ObservableItem, INavigateAware
    {
        private const string XParamName = "X";
        private const string YParamName = "Y";

        private readonly IRenderManager _renderManager;
        private readonly NavigationToViewEnum _mode;
        private readonly PubSubEvent<FilterChangedParameters> _modeChangedEvent;
        private readonly PubSubEvent<FilterChangedParameters> _centerChangedEvent;
        private readonly SubscriptionToken _modeChangedToken;
        private readonly SubscriptionToken _centerChangedToken;
        private FilterModel _filter;
        private Point _centerPoint;
        private bool _isCenterVisible;
        private double _imageControlWidth;
        private double _imageControlHeight;
        private DelegateCommand<bool?> _changedCommand;

        /// <summary>
        /// The centre's event may be null: the filter's centre is then read only when the mode
        /// is entered.
        /// </summary>
        public PlaceCenterModeViewModel(IImageView imageView, IRenderManager renderManager, NavigationToViewEnum mode,
            PubSubEvent<FilterChangedParameters> modeChangedEvent, PubSubEvent<FilterChangedParameters> centerChangedEvent)
        {
            ImageView = imageView;
            _renderManager = renderManager;
            _mode = mode;
            _modeChangedEvent = modeChangedEvent;
            _centerChangedEvent = centerChangedEvent;
            _modeChangedToken = modeChangedEvent.Subscribe(OnModeChanged, ThreadOption.UIThread);
            _centerChangedToken = centerChangedEvent?.Subscribe(OnCenterChanged, ThreadOption.UIThread);
        }

        public IImageView ImageView { get; }

        public Point CenterPoint
        {
            get => _centerPoint;
            set => SetProperty(ref _centerPoint, value);
        }

        /// <summary>
        /// Whether the filter of the mode has a centre to place.
        /// </summary>
        public bool IsCenterVisible
        {
            get => _isCenterVisible;
            private set => SetProperty(ref _isCenterVisible, value);
        }

        public double ImageControlWidth
        {
            get => _imageControlWidth;
            private set => SetProperty(ref _imageControlWidth, value);
        }

        public double ImageControlHeight
        {
            get => _imageControlHeight;
            private set => SetProperty(ref _imageControlHeight, value);
        }

        /// <summary>
        /// True while the handle is dragged (the centre is shown), false when it is let go (the
        /// centre is stored); null does nothing.
        /// </summary>
        public DelegateCommand<bool?> ChangedCommand => _changedCommand ??= new DelegateCommand<bool?>(ChangedCommandExecute);

        public void OnNavigateTo(IImageDocument document)
        {
            _renderManager.ImagesGridSizeChanged += OnImagesGridSizeChanged;
            if (_renderManager.ImageState != null)
            {
                OnImagesGridSizeChanged(_renderManager.ImageState.ImageStateInfo.ImagesGridSize);
            }

            ImageView.ViewModel?.LoadControlSettings(new ControlSettings
            {
                ControlType = _mode,
                IsCanQuickCompare = false,
                IsCanCompare = false,
                StartZoomMode = ZoomModeEnum.FitToScreen
            });
        }

        public void OnNavigateFrom()
        {
            _renderManager.ImagesGridSizeChanged -= OnImagesGridSizeChanged;
            _modeChangedEvent.Unsubscribe(_modeChangedToken);
            if (_centerChangedToken != null)
            {
                _centerChangedEvent.Unsubscribe(_centerChangedToken);
            }

            ImageView.ViewModel?.ResetControlSettings();
            _filter = null;
            IsCenterVisible = false;
        }

        private void OnModeChanged(FilterChangedParameters parameters)
        {
            _filter = parameters?.FilterModel as FilterModel;
            ReadCenter();
        }

        private void OnCenterChanged(FilterChangedParameters parameters)
        {
            if (_filter != null && ReferenceEquals(parameters?.FilterModel, _filter))
            {
                ReadCenter();
            }
        }

        private void ReadCenter()
        {
            var x = _filter?.GetEffect(XParamName);
            var y = _filter?.GetEffect(YParamName);
            IsCenterVisible = x != null && y != null;
            if (IsCenterVisible)
            {
                CenterPoint = new Point(x.Value, y.Value);
            }
        }

        private void ChangedCommandExecute(bool? isPreview)
        {
            var x = _filter?.GetEffect(XParamName);
            var y = _filter?.GetEffect(YParamName);
            if (!isPreview.HasValue || x == null || y == null)
            {
                return;
            }

            var values = new Dictionary<IEffectDTO, double>
            {
                { x.EffectData, CenterPoint.X },
                { y.EffectData, CenterPoint.Y }
            };
            _filter.SetEffectParameters(values, null, isPreview.Value);
        }

        private void OnImagesGridSizeChanged(Size size)
        {
            ImageControlWidth = size.Width;
            ImageControlHeight = size.Height;
        }
    }
}
