using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using Common.Core.DataModels;
using Common.Core.Events.DocumentEvents;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.Logics;
using Prism.Events;

namespace Common.SetOrientation.Models
{
    /// <summary>
    /// The orientation of the current filter's gradient, held in its horizontal shift, vertical
    /// shift, blend and rotation effects. Changes from the tool and the toolbar are previewed or
    /// applied with one history step; changes made in the core (undo, reset) are sent back, as
    /// are the filter's name, the image size, the part image and a change of the current layer,
    /// while navigated to a document.
    /// </summary>
    public class SetOrientationModel
    {
        /// <summary>
        /// In the order the values are passed: horizontal, vertical, blend, rotation.
        /// </summary>
        private static readonly string[] ParamNames = { "HorizontalShift", "VerticalShift", "Blend", "Rotation" };

        private readonly IRenderManager _renderManager;
        private readonly IEventAggregator _eventAggregator;
        private IImageDocument _document;
        private SubscriptionToken _currentLayerChangedToken;

        /// <summary>
        /// The last values known on both sides, so a render of values sent from here is not sent
        /// back.
        /// </summary>
        private readonly double[] _values = new double[ParamNames.Length];

        public event Action CurrentLayoutChanged;
        public event Action<ImageVary> PartImageCurrentChanged;
        public event Action<Size> ImageSizeChanged;
        public event Action<string> FilterNameChanged;
        public event Action<double, double, double, double> OrientationFromCoreSet;
        public event Action<double> HorShiftFromCoreSet;
        public event Action<double> VertShiftFromCoreSet;
        public event Action<double> BlendFromCoreSet;
        public event Action<double> RotationFromCoreSet;

        public SetOrientationModel(IRenderManager renderManager)
        {
            _renderManager = renderManager;
            _eventAggregator = EventContainer.EventInstance.EventAggregator;
        }

        /// <summary>
        /// Subscribes, then sends the image size, the filter's name and the orientation that the
        /// document holds now.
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
            FilterNameChanged?.Invoke(document.CurrentFilter?.Name);

            var effects = GetEffects();
            if (effects == null)
            {
                return;
            }
            SetFromCore(effects.Select(effect => effect.Value).ToArray());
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
        /// Renders the filter with the orientation, with no history step.
        /// </summary>
        public void PreviewUpdateOrientation(double hShift, double vShift, double blend, double angle)
        {
            var effectValuePairs = GetEffectValuePairs(hShift, vShift, blend, angle);
            if (effectValuePairs == null)
            {
                return;
            }
            _document.FiltersService.PreviewUpdateEffects(_document, effectValuePairs);
        }

        /// <summary>
        /// Sets the orientation as one history step: the filter's name, with the four values as
        /// its value.
        /// </summary>
        public void UpdateOrientation(double hShift, double vShift, double blend, double angle)
        {
            var effectValuePairs = GetEffectValuePairs(hShift, vShift, blend, angle);
            if (effectValuePairs == null)
            {
                return;
            }
            var stepValue = string.Format(CultureInfo.InvariantCulture, "{0:0.###}, {1:0.###}, {2:0.###}, {3:0.###}", hShift, vShift, blend, angle);
            _document.FiltersService.UpdateEffects(_document, _document.CurrentFilter.Name, stepValue, effectValuePairs);
        }

        /// <summary>
        /// Applies the four effects' defaults as one history step and sends them to the tool and
        /// the toolbar.
        /// </summary>
        public void Reset()
        {
            var effects = GetEffects();
            if (effects == null)
            {
                return;
            }
            var defaults = effects.Select(effect => effect.Default).ToArray();
            UpdateOrientation(defaults[0], defaults[1], defaults[2], defaults[3]);
            SetFromCore(defaults);
        }

        private void SetFromCore(double[] values)
        {
            values.CopyTo(_values, 0);
            OrientationFromCoreSet?.Invoke(values[0], values[1], values[2], values[3]);
        }

        /// <summary>
        /// Null when no document is open or the current filter lacks one of the four effects.
        /// </summary>
        private (IEffectDTO, double)[] GetEffectValuePairs(double hShift, double vShift, double blend, double angle)
        {
            var effects = GetEffects();
            if (effects == null)
            {
                return null;
            }
            var values = new[] { hShift, vShift, blend, angle };
            values.CopyTo(_values, 0);
            return effects.Select((effect, i) => (effect, values[i])).ToArray();
        }

        /// <summary>
        /// Each render may follow a change made in the core; only a value that differs from the
        /// last known one is sent.
        /// </summary>
        private void OnImageCurrentChanged(ImageVary image)
        {
            var effects = GetEffects();
            if (effects == null)
            {
                return;
            }
            var setters = new[] { HorShiftFromCoreSet, VertShiftFromCoreSet, BlendFromCoreSet, RotationFromCoreSet };
            for (var i = 0; i < effects.Length; i++)
            {
                if (effects[i].Value != _values[i])
                {
                    _values[i] = effects[i].Value;
                    setters[i]?.Invoke(_values[i]);
                }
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

        private IEffectDTO[] GetEffects()
        {
            var filter = _document?.CurrentFilter;
            if (filter == null)
            {
                return null;
            }
            var effects = ParamNames.Select(paramName => GetEffect(filter, paramName)).ToArray();
            return effects.Contains(null) ? null : effects;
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
