/*
 * Links a depth-based light filter's four effects (Amount, Middle, WidthMiddle, Temperature2) to a
 * depth-mask view model found among the filter items. GetFilterItems must run before StartExpand,
 * because expansion, defaults and subscriptions all use the _depthMask it captures. On expand, the
 * model reports CPU processing started and resets the mask to defaults. It then subscribes both
 * ways: effects update the mask, and mask edits update effects as final or preview values. Last,
 * it copies the current effect values into the mask. Collapse reports processing stopped and
 * unsubscribes. The mask's tint comes from a shared warmth table built from the Temperature2
 * slider gradient.
 */
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Filters.Interfaces;
using Common.Infrastructure.Events.FiltersCommandEvents;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Filters;
using Common.ImageProcessing.Primitives;
using Common.Web.Interfaces;
using Luminar.Filters.Edits;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Models;
using Luminar.Filters.Models.Effects;
using Luminar.Filters.ViewModels;
using MiplWrapper;
using Prism.Events;
using System.Windows.Media;

namespace Luminar4.Filters.Models.Filters
{
    public class LightDepthFilterModel : FilterModel
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IProcessingStatusReporter _processingStatusReporter;
        /// <summary>
        /// Assigned only in GetFilterItems and null until then; every method that touches it
        /// assumes it is already set.
        /// </summary>
        private DepthMaskViewModel _depthMask;

        // Warmth LUT: 201 entries covering Temperature2 from -100 (cool) to +100 (warm), interpolated
        // from the gradient stops of the warmth slider background. Built lazily on first use and cached.
        private static Color[]? _warmthLut;

        private readonly EffectModel _amount;
        private readonly EffectModel _middle;
        private readonly EffectModel _widthMiddle;
        private readonly EffectModel _warmth;

        public LightDepthFilterModel(
            IFilterDTO filter,
            IEffectsFactory effectsFactory,
            IEditsManager editsManager, 
            IMaskManager maskManager,
            IFiltersAvailabilityProvider filtersAvailabilityProvider, 
            IEventAggregator eventAggregator,
            IDescriptionInfoProvider descriptionInfoProvider,
            IFreemiumFeatureHelper freemiumFeatureHelper, 
            IProcessingStatusReporter processingStatusReporter) 
            : base(filter, effectsFactory, editsManager, maskManager, 
                   filtersAvailabilityProvider, eventAggregator, descriptionInfoProvider, freemiumFeatureHelper)
        {
            _eventAggregator = eventAggregator;
            _processingStatusReporter = processingStatusReporter;
            _amount = GetEffect("Amount");
            _middle = GetEffect("Middle");
            _widthMiddle = GetEffect("WidthMiddle");
            _warmth = GetEffect("Temperature2");
        }

        public override void SetDTO(IFilterDTO filter)
        {
            base.SetDTO(filter);
        }

        public override List<IFilterItem> GetFilterItems()
        {
            List<IFilterItem> parametersList = base.GetFilterItems();
            // Needs a DepthMaskViewModel among the base items; the ! only suppresses the nullable
            // warning, and with no such item the field is null.
            _depthMask = parametersList.OfType<DepthMaskViewModel>().FirstOrDefault()!;

            // The mask gets Middle's default as its center, which matches the default Distance
            // that SetDefaultValues writes.
            _depthMask.DefaultCenter = _middle.DefaultValue;
            return parametersList;
        }



        public override void StartExpand()
        {
            // Reports processing started first. OnFinishGenerateDepthMask reports the stop when
            // the mask raises DepthMaskGenerated or when the panel collapses.
            OnStartGenerateDepthMask();
            // Defaults come first, then the base expansion and subscriptions, and then the current
            // effect values overwrite the defaults. Color stays transparent until UpdateTintColor
            // runs at the end.
            SetDefaultValues();
            base.StartExpand();
            Subscribe();

            _depthMask.Amount = _amount.Value;
            _depthMask.Depth = _widthMiddle.Value;
            _depthMask.Distance = _middle.Value;
            UpdateTintColor();
        }

        public override void OnFinishedCollapse()
        {
            // Resetting here also clears DepthMaskImage, so a collapsed filter keeps no generated
            // mask.
            SetDefaultValues();
            base.OnFinishedCollapse();
        }

        public override void StartCollapse()
        {
            // The stop is reported before Unsubscribe, after which DepthMaskGenerated is no longer
            // observed.
            OnFinishGenerateDepthMask();

            base.StartCollapse();
            Unsubscribe();
        }

        private void Subscribe()
        {
            _amount.ValueChanged += OnAmountValueChanged;
            _middle.ValueChanged += OnMiddleValueChanged;
            _widthMiddle.ValueChanged += OnWidthMiddleValueChanged;
            _warmth.ValueChanged += OnWarmthValueChanged;

            _depthMask.DepthValueChanged += OnDepthValueChanged;
            _depthMask.DepthPreviewValueChanged += OnDepthPreviewValueChanged;

            _depthMask.DistanceValueChanged += OnDistanceValueChanged;
            _depthMask.DistancePreviewValueChanged += OnDistancePreviewValueChanged;

            _depthMask.DepthMaskGenerated += OnFinishGenerateDepthMask;

            // A Prism aggregator event; Unsubscribe removes the same OnFilterReset delegate.
            _eventAggregator.GetEvent<FilterReset>().Subscribe(OnFilterReset);
        }

        private void Unsubscribe()
        {
            _amount.ValueChanged -= OnAmountValueChanged;
            _middle.ValueChanged -= OnMiddleValueChanged;
            _widthMiddle.ValueChanged -= OnWidthMiddleValueChanged;
            _warmth.ValueChanged -= OnWarmthValueChanged;

            _depthMask.DepthValueChanged -= OnDepthValueChanged;
            _depthMask.DepthPreviewValueChanged -= OnDepthPreviewValueChanged;

            _depthMask.DistanceValueChanged -= OnDistanceValueChanged;
            _depthMask.DistancePreviewValueChanged -= OnDistancePreviewValueChanged;
            _depthMask.DepthMaskGenerated -= OnFinishGenerateDepthMask;

            _eventAggregator.GetEvent<FilterReset>().Unsubscribe(OnFilterReset);
        }

        private void OnDistanceValueChanged()
        {
            // Committed Distance edits write Middle as a final value, while preview edits below
            // use PreviewUpdateValue.
            _middle.UpdateValue(_depthMask.Distance);
        }

        private void OnDistancePreviewValueChanged(object? value)
        {
            // A null preview is ignored, and a non-null one must be a boxed double or the cast
            // throws.
            if (value != null)
            {
                double val = (double)value;
                _middle.PreviewUpdateValue(val, OverlayPixelsTypeEnum.Normal);
            }
            
        }

        private void OnDepthValueChanged()
        {
            _widthMiddle.UpdateValue(_depthMask.Depth);
        }

        private void OnDepthPreviewValueChanged(object? value)
        {
            if (value != null)
            {
                double val = (double)value;
                _widthMiddle.PreviewUpdateValue(val, OverlayPixelsTypeEnum.Normal);
            }

        }

        private void OnAmountValueChanged()
        {
            _depthMask.Amount = _amount.Value;
            UpdateTintColor();
        }

        private void OnMiddleValueChanged()
        {
            // When the change came from the mask control itself, the mask already holds the value,
            // so it is not written back; this avoids a Distance to Middle to Distance echo.
            if (_depthMask.IsUpdatingFromControl) return;
            
            _depthMask.Distance = _middle.Value;
        }

        private void OnWidthMiddleValueChanged()
        {
            if (_depthMask.IsUpdatingFromControl) return;

            _depthMask.Depth = _widthMiddle.Value;
        }

        private void OnWarmthValueChanged()
        {
            UpdateTintColor();
        }

        // Tint = LUT color for the current Temperature2 value.
        private void UpdateTintColor()
        {
            // At Amount = 0 the tint is fully transparent; otherwise the LUT color is used.
            if (_amount.Value == 0)
            {
                _depthMask.Color = Colors.Transparent;
                return;
            }

            // Built once and shared by all instances through the static field. A null result (no
            // gradient brush, or fewer than three stops) leaves the field null, so the build is
            // tried again on the next call.
            _warmthLut ??= BuildWarmthLut(_warmth.SliderBackground as LinearGradientBrush);
            if (_warmthLut is null) return;

            // Maps Temperature2 to a table index. For example, -37.6 rounds to -38, giving index
            // 62. Math.Round rounds halves to even, so 2.5 gives index 102, and values outside
            // -100..100 are clamped to 0 or 200.
            int index = (int)Math.Round(_warmth.Value) + 100;
            index = Math.Max(0, Math.Min(_warmthLut.Length - 1, index));
            _depthMask.Color = _warmthLut[index];
        }

        private void OnFilterReset()
        {
            SetDefaultValues();
        }

        private void SetDefaultValues()
        {
            _depthMask.Amount = _amount.DefaultValue;
            _depthMask.Color = Colors.Transparent;
            _depthMask.Depth = _widthMiddle.DefaultValue;
            _depthMask.Distance = _middle.DefaultValue;
            // Clearing the image drops any depth mask generated earlier.
            _depthMask.DepthMaskImage = null;
        }

        private void OnStartGenerateDepthMask()
        {
            // Start and stop both pass the same processing type and filter-type string.
            _processingStatusReporter.NotifyStatusChanged(ProcessingType.CPUEffectUpdateGlobalization, ProcessingStatusEnum.Started, FilterType.ToString());
        }

        private void OnFinishGenerateDepthMask()
        {
            _processingStatusReporter.NotifyStatusChanged(ProcessingType.CPUEffectUpdateGlobalization, ProcessingStatusEnum.Stoped, FilterType.ToString());
        }

        /// <summary>
        /// Returns null without a gradient brush or with fewer than three stops. Stop offsets are
        /// ignored; only the colors of the first three stops and their order count.
        /// </summary>
        private static Color[]? BuildWarmthLut(LinearGradientBrush? brush)
        {
            if (brush is null || brush.GradientStops.Count < 3) return null;

            // The first three stops are taken as cool → neutral → warm.
            // Linear interpolation between adjacent stops.
            Color c0 = brush.GradientStops[0].Color;
            Color c1 = brush.GradientStops[1].Color;
            Color c2 = brush.GradientStops[2].Color;

            var lut = new Color[201];
            for (int t = -100; t <= 100; t++)
            {
                double f;
                Color color;
                if (t <= 0)
                {
                    // t in [-100, 0]: cool stop at -100, neutral stop at 0
                    f = (t + 100) / 100.0;
                    // For example, t = -25 gives f = 0.75, which is three quarters of the way from
                    // the cool color to the neutral color.
                    color = Lerp(c0, c1, f);
                }
                else
                {
                    // t in [0, 100]: neutral stop at 0, warm stop at 100
                    f = t / 100.0;
                    color = Lerp(c1, c2, f);
                }
                // The index t + 100 puts -100 at slot 0, 0 at slot 100 and +100 at slot 200.
                lut[t + 100] = color;
            }
            return lut;
        }

        private static Color Lerp(Color a, Color b, double t)
        {
            // Each channel is truncated by the byte cast, not rounded. For example, a = 0, b = 255
            // and t = 0.5 give 127.5, which becomes 127. FromRgb sets alpha to 255, so any
            // transparency in the stops is dropped.
            byte r = (byte)(a.R + (b.R - a.R) * t);
            byte g = (byte)(a.G + (b.G - a.G) * t);
            byte bb = (byte)(a.B + (b.B - a.B) * t);
            return Color.FromRgb(r, g, bb);
        }
    }
}
