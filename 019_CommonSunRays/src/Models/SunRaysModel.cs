using System;
using System.Collections.Generic;
using System.Windows;
using Common.Core.DataModels;
using Common.Core.Events.DocumentEvents;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Interfaces.Instruments;
using Common.Filters.Events;
using Common.Filters.Events.FiltersEvents;
using Common.Infrastructure.Logics;
using Luminar.Filters.Models;
using Prism.Events;

namespace Common.SunRays.Models
{
    /// <summary>
    /// The sun centre of the open tool (the sun rays), held in its X and Y effects as fractions of
    /// the image; the tool stores them in its edit of the open image's composer. Moves of the
    /// handle are previewed or stored as one history step; changes made in the tool (sliders, undo)
    /// are sent back to the handle, as are the image size, the part image and a change of the
    /// current layer, while the mode is open.
    /// </summary>
    public class SunRaysModel
    {
        private const string XParamName = "X";
        private const string YParamName = "Y";

        private readonly IRenderManager _renderManager;
        private readonly ICurrentInstrumentStorage _instrumentStorage;
        private readonly IEventAggregator _eventAggregator;
        private FilterModel _filter;
        private SubscriptionToken _currentLayerChangedToken;
        private SubscriptionToken _centerChangedToken;

        /// <summary>
        /// The last centre known on both sides, so a change that was sent from here is not sent back.
        /// </summary>
        private double _x;
        private double _y;

        public event Action CurrentLayoutChanged;
        public event Action<ImageVary> PartImageCurrentChanged;
        public event Action<Point> SetCenterPointFromCore;
        public event Action<double> SetXFromCore;
        public event Action<double> SetYFromCore;
        public event Action<Size> ImageSizeChanged;

        public SunRaysModel(IRenderManager renderManager, ICurrentInstrumentStorage instrumentStorage)
        {
            _renderManager = renderManager;
            _instrumentStorage = instrumentStorage;
            _eventAggregator = EventContainer.EventInstance.EventAggregator;
        }

        /// <summary>
        /// Subscribes, then sends the image size and the centre that the tool holds now. This
        /// version hands on no document: the open tool is the one whose centre is placed.
        /// </summary>
        public void NavigateTo(IImageDocument document)
        {
            _filter = _instrumentStorage?.CurrentInstrument as FilterModel;
            _renderManager.ImageCurrentPartZoomChanged += OnImageCurrentPartZoomChanged;
            _renderManager.ImagesGridSizeChanged += OnImagesGridSizeChanged;
            _currentLayerChangedToken = _eventAggregator.GetEvent<CurrentLayerChanged>().Subscribe(OnCurrentLayerChanged, ThreadOption.UIThread);
            _centerChangedToken = _eventAggregator.GetEvent<SunRaysCenterPointChanged>().Subscribe(OnCenterChanged, ThreadOption.UIThread);

            if (_renderManager.ImageState != null)
            {
                OnImagesGridSizeChanged(_renderManager.ImageState.ImageStateInfo.ImagesGridSize);
            }

            var xEffect = _filter?.GetEffect(XParamName);
            var yEffect = _filter?.GetEffect(YParamName);
            if (xEffect == null || yEffect == null)
            {
                return;
            }
            _x = xEffect.Value;
            _y = yEffect.Value;
            SetCenterPointFromCore?.Invoke(new Point(_x, _y));
        }

        public void NavigateFrom()
        {
            _renderManager.ImageCurrentPartZoomChanged -= OnImageCurrentPartZoomChanged;
            _renderManager.ImagesGridSizeChanged -= OnImagesGridSizeChanged;
            if (_currentLayerChangedToken != null)
            {
                _eventAggregator.GetEvent<CurrentLayerChanged>().Unsubscribe(_currentLayerChangedToken);
                _currentLayerChangedToken = null;
            }
            if (_centerChangedToken != null)
            {
                _eventAggregator.GetEvent<SunRaysCenterPointChanged>().Unsubscribe(_centerChangedToken);
                _centerChangedToken = null;
            }
            _filter = null;
        }

        /// <summary>
        /// Shows the tool with the centre, with no history step.
        /// </summary>
        public void PreviewUpdateCenterPoint(Point center) => SetCenter(center, true);

        /// <summary>
        /// Stores both values of the centre as one history step.
        /// </summary>
        public void UpdateCenterPoint(Point center) => SetCenter(center, false);

        /// <summary>
        /// Nothing when no tool with a centre is open.
        /// </summary>
        private void SetCenter(Point center, bool isPreview)
        {
            var xEffect = _filter?.GetEffect(XParamName);
            var yEffect = _filter?.GetEffect(YParamName);
            if (xEffect == null || yEffect == null)
            {
                return;
            }
            _x = center.X;
            _y = center.Y;
            var values = new Dictionary<IEffectDTO, double> { { xEffect.EffectData, center.X }, { yEffect.EffectData, center.Y } };
            _filter.SetEffectParameters(values, null, isPreview);
        }

        /// <summary>
        /// The tool tells of each change of its centre; only an axis that differs from the last
        /// known centre is sent.
        /// </summary>
        private void OnCenterChanged(FilterChangedParameters parameters)
        {
            if (_filter == null || !ReferenceEquals(parameters?.FilterModel, _filter))
            {
                return;
            }
            var xEffect = _filter.GetEffect(XParamName);
            var yEffect = _filter.GetEffect(YParamName);
            if (xEffect == null || yEffect == null)
            {
                return;
            }
            if (xEffect.Value != _x)
            {
                _x = xEffect.Value;
                SetXFromCore?.Invoke(_x);
            }
            if (yEffect.Value != _y)
            {
                _y = yEffect.Value;
                SetYFromCore?.Invoke(_y);
            }
        }

        private void OnImageCurrentPartZoomChanged(ImageVary image)
        {
            PartImageCurrentChanged?.Invoke(image);
        }

        private void OnImagesGridSizeChanged(Size size)
        {
            ImageSizeChanged?.Invoke(size);
        }

        private void OnCurrentLayerChanged(ILayer layer)
        {
            CurrentLayoutChanged?.Invoke();
        }
    }
}
