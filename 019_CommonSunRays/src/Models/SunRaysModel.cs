using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using Common.Core.DataModels;
using Common.Core.Events.DocumentEvents;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.Logics;
using Prism.Events;

namespace Common.SunRays.Models
{
    /// <summary>
    /// The sun centre of the current filter, held in its X and Y effects as fractions of the
    /// image. Moves of the handle are previewed or applied with one history step; changes made
    /// in the core (sliders, undo) are sent back to the handle, as are the image size, the part
    /// image and a change of the current layer, while navigated to a document.
    /// </summary>
    public class SunRaysModel
    {
        private const string XParamName = "X";
        private const string YParamName = "Y";

        private readonly IRenderManager _renderManager;
        private readonly IEventAggregator _eventAggregator;
        private IImageDocument _document;
        private SubscriptionToken _currentLayerChangedToken;

        /// <summary>
        /// The last centre known on both sides, so a render of a value that was sent from here is
        /// not sent back.
        /// </summary>
        private double _x;
        private double _y;

        public event Action CurrentLayoutChanged;
        public event Action<ImageVary> PartImageCurrentChanged;
        public event Action<Point> SetCenterPointFromCore;
        public event Action<double> SetXFromCore;
        public event Action<double> SetYFromCore;
        public event Action<Size> ImageSizeChanged;

        public SunRaysModel(IRenderManager renderManager)
        {
            _renderManager = renderManager;
            _eventAggregator = EventContainer.EventInstance.EventAggregator;
        }

        /// <summary>
        /// Subscribes, then sends the image size and the centre that the document holds now.
        /// </summary>
        public void NavigateTo(IImageDocument document)
        {
            _document = document;
            _renderManager.ImageCurrentPartZoomChanged += OnImageCurrentPartZoomChanged;
            _renderManager.ImagesGridSizeChanged += OnImagesGridSizeChanged;
            _renderManager.ImageCurrentChanged += OnImageCurrentChanged;
            _currentLayerChangedToken = _eventAggregator.GetEvent<CurrentLayerChanged>().Subscribe(OnCurrentLayerChanged, ThreadOption.UIThread);

            if (_renderManager.ImageState != null)
            {
                OnImagesGridSizeChanged(_renderManager.ImageState.ImageStateInfo.ImagesGridSize);
            }

            var xEffect = GetEffect(XParamName);
            var yEffect = GetEffect(YParamName);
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
            _renderManager.ImageCurrentChanged -= OnImageCurrentChanged;
            if (_currentLayerChangedToken != null)
            {
                _eventAggregator.GetEvent<CurrentLayerChanged>().Unsubscribe(_currentLayerChangedToken);
                _currentLayerChangedToken = null;
            }
            _document = null;
        }

        /// <summary>
        /// Renders the filter with the centre, with no history step.
        /// </summary>
        public void PreviewUpdateCenterPoint(Point center)
        {
            var effectValuePairs = GetEffectValuePairs(center);
            if (effectValuePairs == null)
            {
                return;
            }
            _document.FiltersService.PreviewUpdateEffects(_document, effectValuePairs);
        }

        /// <summary>
        /// Sets the centre as one history step: the filter's name, with the centre as its value.
        /// </summary>
        public void UpdateCenterPoint(Point center)
        {
            var effectValuePairs = GetEffectValuePairs(center);
            if (effectValuePairs == null)
            {
                return;
            }
            var stepValue = string.Format(CultureInfo.InvariantCulture, "{0:0.###}, {1:0.###}", center.X, center.Y);
            _document.FiltersService.UpdateEffects(_document, _document.CurrentFilter.Name, stepValue, effectValuePairs);
        }

        /// <summary>
        /// Null when no document is open or the current filter has no centre.
        /// </summary>
        private IList<(IEffectDTO, double)> GetEffectValuePairs(Point center)
        {
            var xEffect = GetEffect(XParamName);
            var yEffect = GetEffect(YParamName);
            if (xEffect == null || yEffect == null)
            {
                return null;
            }
            _x = center.X;
            _y = center.Y;
            return new List<(IEffectDTO, double)> { (xEffect, center.X), (yEffect, center.Y) };
        }

        /// <summary>
        /// Each render may follow a change made in the core; only an axis that differs from the
        /// last known centre is sent.
        /// </summary>
        private void OnImageCurrentChanged(ImageVary image)
        {
            var xEffect = GetEffect(XParamName);
            var yEffect = GetEffect(YParamName);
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

        private IEffectDTO GetEffect(string paramName)
        {
            var filter = _document?.CurrentFilter;
            return filter == null ? null : GetEffect(filter, paramName);
        }

        /// <summary>
        /// Depth first: the filter's own effects, then each sub-filter in order.
        /// </summary>
        private static IEffectDTO GetEffect(IFilterDTO filter, string paramName)
        {
            var effect = filter.Effects.FirstOrDefault(eff => eff.ParamName == paramName);
            if (effect != null || filter.SubFilters == null)
            {
                return effect;
            }
            return filter.SubFilters.Select(subFilter => GetEffect(subFilter, paramName)).FirstOrDefault(found => found != null);
        }
    }
}
