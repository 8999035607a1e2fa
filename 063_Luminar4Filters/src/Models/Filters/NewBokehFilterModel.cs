/*
 * Connects the bokeh filter's Amount, FocusPos and Shape effects to two view models taken from the
 * filter item list: a focus-distance control and a bokeh-ball shape switcher. GetFilterItems must
 * run first, because it fills _focusDistance and _bokehBall, and the expand path then dereferences
 * them. Expanding reports focus-distance processing as active, resets the controls to the effect
 * defaults and attaches the handlers. Collapsing reports the processing as completed and detaches
 * the same handlers. While the handlers are attached, changes flow both ways: effect values update
 * the controls, control edits are written back into the effects, and guards keep a change from
 * bouncing back to its source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Filters.Interfaces;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Events.FiltersCommandEvents;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Filters;
using Common.Web.Interfaces;
using Luminar.Filters.Edits;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Models;
using Luminar.Filters.ViewModels;
using Prism.Events;

namespace Luminar4.Filters.Models.Filters;

public class NewBokehFilterModel : FilterModel
{
    private readonly EffectModel _amount;

    private readonly IImageComposerStorage _composerStorage;

    private readonly IEventAggregator _eventAggregator;

    private readonly IProcessingStatusReporter _processingStatusReporter;

    private EffectModel _focusPos;

    private readonly EffectModel _shape;

    private FocusDistanceViewModel _focusDistance;

    private VisualSwitcherViewModel _bokehBall;

    public override bool IsMaskingEnabled => true;

    public override bool AllowsSplitCompare => false;

    public NewBokehFilterModel(IFilterDTO filter, IEffectsFactory effectsFactory, IEditsManager editsManager, IMaskManager maskManager, IImageComposerStorage composerStorage, IFiltersAvailabilityProvider filtersAvailabilityProvider, IEventAggregator eventAggregator, IDescriptionInfoProvider descriptionInfoProvider, IFreemiumFeatureHelper freemiumFeaturesHelper, IProcessingStatusReporter processingStatusReporter)
        : base(filter, effectsFactory, editsManager, maskManager, filtersAvailabilityProvider, eventAggregator, descriptionInfoProvider, freemiumFeaturesHelper)
    {
        // These three effect instances are the ones every handler below attaches to and writes
        // into.
        _amount = GetEffect("Amount");
        _focusPos = GetEffect("FocusPos");
        _shape = GetEffect("Shape");
        _composerStorage = composerStorage;
        _eventAggregator = eventAggregator;
        _processingStatusReporter = processingStatusReporter;
    }

    public override void SetDTO(IFilterDTO filter)
    {
        base.SetDTO(filter);
    }

    public override void StartExpand()
    {
        // The Active status is raised before anything else. A generated depth mask clears it
        // through OnFinishGenerateDepthMask, and collapsing clears it as well.
        OnStartGenerateDepthMask();
        // Defaults are applied while the handlers are still detached, so resetting the switcher
        // index cannot write back into the Shape effect through OnShapeChanged.
        SetDefaultValues();
        Subscribe();
        base.StartExpand();
    }

    public override void StartCollapse()
    {
        OnFinishGenerateDepthMask();
        base.StartCollapse();
        // Every handler attached in Subscribe is detached here, so the next StartExpand attaches
        // each one exactly once again.
        Unsubscribe();
    }

    private void Subscribe()
    {
        _amount.ValueChanged += OnAmountValueChanged;
        _focusPos.ValueChanged += OnPositionValueChanged;
        _shape.ValueChanged += OnShapeValueChanged;
        _focusDistance.DistanceValueChanged += OnDistanceValueChanged;
        _focusDistance.DistancePreviewValueChanged += OnDistancePreviewValueChanged;
        _focusDistance.DepthMaskGenerated += OnFinishGenerateDepthMask;
        _bokehBall.ShapeChanged += OnShapeChanged;

        // A FilterReset event from the aggregator reapplies SetDefaultValues only while the filter
        // is expanded, because this subscription is removed on collapse.
        _eventAggregator.GetEvent<FilterReset>().Subscribe(OnFilterReset);
    }

    private void Unsubscribe()
    {
        _amount.ValueChanged -= OnAmountValueChanged;
        _focusPos.ValueChanged -= OnPositionValueChanged;
        _shape.ValueChanged -= OnShapeValueChanged;
        _focusDistance.DistanceValueChanged -= OnDistanceValueChanged;
        _focusDistance.DistancePreviewValueChanged -= OnDistancePreviewValueChanged;
        _focusDistance.DepthMaskGenerated -= OnFinishGenerateDepthMask;
        _bokehBall.ShapeChanged -= OnShapeChanged;

        _eventAggregator.GetEvent<FilterReset>().Unsubscribe(OnFilterReset);
    }

    public override List<IFilterItem> GetFilterItems()
    {
        var items = base.GetFilterItems();

        // The item list is expected to contain a FocusDistanceViewModel and an
        // ExpandableFilterItemViewModel holding a VisualSwitcherViewModel, since the following
        // lines dereference all three.
        _focusDistance = items.OfType<FocusDistanceViewModel>().FirstOrDefault();
        // DefaultCenter takes the FocusPos default, which is the same value SetDefaultValues puts
        // into Distance.
        _focusDistance.DefaultCenter = _focusPos.DefaultValue;

        var expandable = items.OfType<ExpandableFilterItemViewModel>().FirstOrDefault();
        _bokehBall = expandable.Items.OfType<VisualSwitcherViewModel>().FirstOrDefault();

        // Shape values are stored as segment index × 10, and the value is cast to int before the
        // integer division. A default of 20 selects index 2, and 25 would also give 2.
        _bokehBall.SelectedIndex = (int)_shape.DefaultValue / 10;

        return items;
    }

    /// <summary>
    /// Amount slider → push value into both the focus distance
    /// and the bokeh ball preview.
    /// </summary>
    private void OnAmountValueChanged()
    {
        _focusDistance.Amount = _amount.Value;
        _bokehBall.Amount = _amount.Value;
    }

    /// <summary>
    /// Effect → UI: the FocusPos effect value updates the focus distance.
    /// </summary>
    private void OnPositionValueChanged()
    {
        // This skips pushing the effect value back into Distance while the focus-distance control
        // is itself the source of the update.
        if (!_focusDistance.IsUpdatingFromControl)
        {
            _focusDistance.Distance = _focusPos.Value;
        }
    }

    /// <summary>
    /// UI → Effect: focus distance → write FocusPos effect value.
    /// </summary>
    private void OnDistanceValueChanged()
    {
        // OnPositionValueChanged is the counterpart of this handler, and its IsUpdatingFromControl
        // check keeps the value written here from being copied back into the control.
        _focusPos.UpdateValue(_focusDistance.Distance);
    }

    /// <summary>
    /// Bokeh Ball UI → Shape effect (segment index × 10).
    /// </summary>
    private void OnShapeChanged()
    {
        // For example, selecting index 3 writes 30, and OnShapeValueChanged divides by 10 to get
        // back to index 3.
        _shape.UpdateValue(_bokehBall.SelectedIndex * 10);
    }

    /// <summary>
    /// Effect → Switcher.
    /// </summary>
    private void OnShapeValueChanged()
    {
        // The flag marks the index assignment as coming from the effect and is cleared immediately
        // after it.
        _bokehBall.IsExternalUpdate = true;
        _bokehBall.SelectedIndex = (int)_shape.Value / 10;
        _bokehBall.IsExternalUpdate = false;
    }

    private void OnDistancePreviewValueChanged(object value)
    {
        // A null preview is ignored. Any other value must be a boxed double, because the unboxing
        // cast throws InvalidCastException for other types.
        if (value != null)
        {
            var normalizedY = (double)value;
            // The preview goes to the effect first. Distance is then read back from
            // _focusPos.Value, not from the argument, so the control shows whatever value the
            // effect ended up holding.
            _focusPos.PreviewUpdateValue(normalizedY);
            _focusDistance.Distance = _focusPos.Value;
        }
    }

    private void OnFilterReset()
    {
        SetDefaultValues();
    }

    private void SetDefaultValues()
    {
        _focusDistance.Amount = _amount.DefaultValue;
        _bokehBall.Amount = _amount.DefaultValue;

        // Defaults also clear the control's color and its depth-mask image, so both a reset and a
        // fresh expand start with no mask shown.
        _focusDistance.Color = System.Windows.Media.Colors.Transparent;
        _focusDistance.Distance = _focusPos.DefaultValue;
        _focusDistance.DepthMaskImage = null;

        _bokehBall.SelectedIndex = (int)_shape.DefaultValue / 10;
    }

    private void OnStartGenerateDepthMask()
    {
        // The filter type name keys this FocusDistance status, and OnFinishGenerateDepthMask
        // reports Completed under the same key.
        _processingStatusReporter.NotifyStatusChanged(ProcessingType.FocusDistance, ProcessingStatusEnum.Active, FilterType.ToString());
    }

    private void OnFinishGenerateDepthMask()
    {
        _processingStatusReporter.NotifyStatusChanged(ProcessingType.FocusDistance, ProcessingStatusEnum.Completed, FilterType.ToString());
    }
}
