/*
 * Connects an atmosphere filter's effects to three optional view models found among the base
 * filter items: a depth control, an XY position control and a preset picker. Values flow from the
 * effects to the controls through the Update methods. User gestures flow back through
 * SetEffectParameters, either as a preview (no previous values) or as a commit (with previous
 * values, after CreateEditIfNeed). GetFilterItems fills the control fields and the preset effect
 * list. StartExpand subscribes to events, and StartCollapse or Dispose unsubscribes, so controls
 * are wired only if GetFilterItems ran first. The highlighted preset is recomputed by comparing
 * each preset's values with the current effect values, and a pending flag pairs the depth-mask
 * Started and Completed status notices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Filters.Interfaces;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Events.EventArgs;
using Common.Infrastructure.Events.FiltersCommandEvents;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Logics.Special;
using Common.Web.Interfaces;
using Luminar.Filters.Edits;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Models;
using Luminar.Filters.ViewModels;
using Prism.Events;

namespace Luminar4.Filters.Models.Filters
{
  /// <summary>
  /// Filter model for the Atmosphere filter.
  /// </summary>
  public class AtmosphereFilterModel : FilterModel
  {
    /// <summary>
    /// These names must equal keys in AtmospherePresetValues for the matching effects to be shared
    /// with the presets. GetEffect may find no effect for a name, so every use below null-checks
    /// the resolved field.
    /// </summary>
    private const string AmountParameterName = "Amount";
    private const string DistanceParameterName = "Start";
    private const string PositionXParameterName = "Clouds Pos X";
    private const string PositionZParameterName = "Clouds Pos Z";
    /// <summary>
    /// Upper bound of the scale ToPercent produces; both the depth control's Amount and the
    /// joystick's enabled state use it.
    /// </summary>
    private const double AmountPercentMax = 100;
    // Sentinel reported to analytics when the user deselects the active preset.
    private const string NoneModeAnalyticsValue = "none";

    /// <inheritdoc />
    public AtmosphereFilterModel(IFilterDTO filter, IEffectsFactory effectsFactory, IEditsManager editsManager, IMaskManager maskManager, IImageComposerStorage composerStorage, IFiltersAvailabilityProvider filtersAvailabilityProvider, IEventAggregator eventAggregator, IDescriptionInfoProvider descriptionInfoProvider, IFreemiumFeatureHelper freemiumFeatureHelper, IProcessingStatusReporter processingStatusReporter) :
      base(filter, effectsFactory, editsManager, maskManager, filtersAvailabilityProvider, eventAggregator, descriptionInfoProvider, freemiumFeatureHelper)
    {
      _eventAggregator = eventAggregator;
      _composerStorage = composerStorage;
      _processingStatusReporter = processingStatusReporter;
      // Effects are resolved once and stay fixed; a null here silently disables whatever depends
      // on that effect.
      _amount = GetEffect(AmountParameterName);
      _distance = GetEffect(DistanceParameterName);
      _positionX = GetEffect(PositionXParameterName);
      _positionZ = GetEffect(PositionZParameterName);
    }

    /// <inheritdoc />
    public override List<IFilterItem> GetFilterItems()
    {
      // Each control is the first item of its type; a missing type leaves its field null, and the
      // related syncing is skipped.
      var filterItems = base.GetFilterItems();
      _depthControl = filterItems.OfType<DepthControlViewModel>().FirstOrDefault();
      _presets = filterItems.OfType<AtmospherePresetsViewModel>().FirstOrDefault();
      // Takes the union of parameter names over all presets, drops duplicates, resolves each name
      // to an effect and discards names with no effect. With the three presets sharing the same 13
      // names, this gives at most 13 effects. Amount, Start and the positions are included, so
      // those effects also get the preset handler.
      _presetEffects = AtmospherePresetValues.All
                                             .SelectMany(preset => AtmospherePresetValues.Get(preset).Keys)
                                             .Distinct()
                                             .Select(GetEffect)
                                             .WhereNotNull()
                                             .ToList();
      // The slider range and default are copied from the distance effect, so control values map
      // one to one onto effect values with no conversion.
      if (_depthControl != null && _distance != null)
      {
        _depthControl.Minimum = _distance.MinValue;
        _depthControl.Maximum = _distance.MaxValue;
        _depthControl.DefaultDistance = _distance.DefaultValue;
      }
      _positionControl = filterItems.OfType<XYPositionControlViewModel>().FirstOrDefault();
      if (_positionControl != null)
      {
        if (_positionX != null)
        {
          _positionControl.MinimumX = _positionX.MinValue;
          _positionControl.MaximumX = _positionX.MaxValue;
          _positionControl.DefaultPositionX = _positionX.DefaultValue;
        }
        if (_positionZ != null)
        {
          // The control's Y axis carries the Z effect, and every exchange below swaps between Y
          // and Z in the same way.
          _positionControl.MinimumY = _positionZ.MinValue;
          _positionControl.MaximumY = _positionZ.MaxValue;
          _positionControl.DefaultPositionY = _positionZ.DefaultValue;
        }
      }
      return filterItems;
    }

    /// <inheritdoc />
    public override void StartExpand()
    {
      // Defaults are written to the controls first. After subscribing, the Update calls overwrite
      // them with the current effect values and the highlight is recomputed.
      OnStartGenerateDepthMask();
      SetDefaultValues();
      base.StartExpand();
      Subscribe();
      UpdateAmount();
      UpdateDistance();
      UpdatePosition();
      SyncSelectedPreset();
    }

    /// <inheritdoc />
    public override void StartCollapse()
    {
      // Closes any pending depth-mask status before collapsing. Unsubscribe undoes the handlers
      // added by Subscribe in StartExpand.
      OnFinishGenerateDepthMask();
      base.StartCollapse();
      Unsubscribe();
    }

    /// <summary>
    /// Every handler added here has a matching removal in Unsubscribe, and the two must be changed
    /// together.
    /// </summary>
    private void Subscribe()
    {
      if (_amount != null)
        _amount.ValueChanged += OnAmountValueChanged;
      if (_distance != null)
        _distance.ValueChanged += OnDistanceValueChanged;
      if (_positionX != null)
        _positionX.ValueChanged += OnPositionValueChanged;
      if (_positionZ != null)
        _positionZ.ValueChanged += OnPositionValueChanged;
      if (_depthControl != null)
      {
        _depthControl.DistanceValueChanged += OnControlDistanceValueChanged;
        _depthControl.DistancePreviewValueChanged += OnControlDistancePreviewValueChanged;
        // A finished mask ends the pending Started status raised in StartExpand.
        _depthControl.DepthMaskGenerated += OnFinishGenerateDepthMask;
      }
      if (_positionControl != null)
      {
        _positionControl.PositionChanged += OnControlPositionChanged;
        _positionControl.PositionPreviewChanged += OnControlPositionPreviewChanged;
      }
      if (_presets != null)
        _presets.PresetSelected += OnPresetSelected;
      // The same handler goes on each preset effect, so a change to any of them re-evaluates the
      // highlight.
      _presetEffects.ForEach(effect => effect.ValueChanged += OnPresetEffectValueChanged);
      if (_composerStorage != null)
      {
        _composerStorage.PresetApplied += OnStateChangedExternally;
        _composerStorage.LayerReseted += OnStateChangedExternally;
        _composerStorage.CurrentLayerChanged += OnCurrentLayerChanged;
      }
      _eventAggregator.GetEvent<FilterReset>().Subscribe(OnFilterReset);
    }

    private void Unsubscribe()
    {
      if (_amount != null)
        _amount.ValueChanged -= OnAmountValueChanged;
      if (_distance != null)
        _distance.ValueChanged -= OnDistanceValueChanged;
      if (_positionX != null)
        _positionX.ValueChanged -= OnPositionValueChanged;
      if (_positionZ != null)
        _positionZ.ValueChanged -= OnPositionValueChanged;
      if (_depthControl != null)
      {
        _depthControl.DistanceValueChanged -= OnControlDistanceValueChanged;
        _depthControl.DistancePreviewValueChanged -= OnControlDistancePreviewValueChanged;
        _depthControl.DepthMaskGenerated -= OnFinishGenerateDepthMask;
      }
      if (_positionControl != null)
      {
        _positionControl.PositionChanged -= OnControlPositionChanged;
        _positionControl.PositionPreviewChanged -= OnControlPositionPreviewChanged;
      }
      if (_presets != null)
        _presets.PresetSelected -= OnPresetSelected;
      _presetEffects.ForEach(effect => effect.ValueChanged -= OnPresetEffectValueChanged);
      if (_composerStorage != null)
      {
        _composerStorage.PresetApplied -= OnStateChangedExternally;
        _composerStorage.LayerReseted -= OnStateChangedExternally;
        _composerStorage.CurrentLayerChanged -= OnCurrentLayerChanged;
      }
      _eventAggregator.GetEvent<FilterReset>().Unsubscribe(OnFilterReset);
    }

    private void OnAmountValueChanged() => UpdateAmount();
    // Skip while dragging the depth control.
    private void OnDistanceValueChanged()
    {
      // A comparison with true treats a missing control as not dragging, so the update still runs.
      if (_depthControl?.IsUpdatingFromControl != true)
        UpdateDistance();
    }

    // Skip while dragging the joystick.
    private void OnPositionValueChanged()
    {
      if (_positionControl?.IsUpdatingFromControl != true)
        UpdatePosition();
    }

    // Preset apply, layer reset or layer switch: mirror fresh effect values back to controls.
    private void OnStateChangedExternally()
    {
      // Clears the drag flags so that later effect changes are no longer skipped by the
      // value-changed handlers.
      if (_depthControl != null)
        _depthControl.IsUpdatingFromControl = false;
      if (_positionControl != null)
        _positionControl.IsUpdatingFromControl = false;
      UpdateAmount();
      UpdateDistance();
      UpdatePosition();
      SyncSelectedPreset();
    }

    /// <summary>
    /// The event arguments are not used; a layer switch is handled like any other external change.
    /// </summary>
    private void OnCurrentLayerChanged(CurrentLayerChangedEventArgs e) => OnStateChangedExternally();

    // Commit on slider release.
    private void OnControlDistanceValueChanged() => _distance?.UpdateValue(_depthControl.Distance, true, false);

    // Live preview during drag without committing an edit.
    private void OnControlDistancePreviewValueChanged(object value)
    {
      // A null preview value, or a missing distance effect, is ignored; any other value is unboxed
      // as a double.
      if (value == null || _distance == null)
        return;
      _distance.PreviewUpdateValue((double)value);
    }

    private void OnPresetSelected(AtmospherePresetEnum preset)
    {
      // Get returns null for a preset that has no entry in the table.
      var values = AtmospherePresetValues.Get(preset);
      if (values == null)
        return;
      var currentValues = new Dictionary<IEffectDTO, double>();
      var previousValues = new Dictionary<IEffectDTO, double>();
      var effectsToUpdate = new List<(EffectModel Effect, double ModelValue)>();
      // Builds one batch: each preset effect that has a value in this preset is converted to model
      // units, and values already close to the current ones are skipped. Only real changes reach
      // SetEffectParameters, each paired with its previous value.
      foreach (var effect in _presetEffects)
      {
        if (!values.TryGetValue(effect.ParamName, out var presetValue))
          continue;
        var effectDto = GetEffectDTO(effect.ParamName, effect.EffectName);
        if (effectDto == null)
          continue;
        var modelValue = ToModelValue(presetValue, effectDto);
        if (effectDto.Value.IsCloseTo(modelValue))
          continue;
        previousValues[effectDto] = effectDto.Value;
        currentValues[effectDto] = modelValue;
        effectsToUpdate.Add((effect, modelValue));
      }
      // If nothing differs, no edit is made and no analytics event is sent.
      if (currentValues.Count == 0)
        return;
      // The flag stops OnPresetEffectValueChanged from clearing the highlight part way through.
      // The finally block clears it even if an update throws.
      _isApplyingPreset = true;
      try
      {
        CreateEditIfNeed();
        SetEffectParameters(currentValues, previousValues, false);
        effectsToUpdate.ForEach(item => item.Effect.SetVisualValue(item.ModelValue));
      }
      finally
      {
        _isApplyingPreset = false;
      }
      // The mode string comes from the selected preset, not from the highlight.
      SendAnalyticsEvent(AnalyticsEventsEnum.AtmospherePresetSelected, GetModeAnalyticsValue(preset));
      // Effects are already live; this realigns Amount/Distance/positions.
      UpdateAmount();
      UpdateDistance();
      UpdatePosition();
    }

    // Changing any of the preset's controls re-evaluates the highlighted preset.
    private void OnPresetEffectValueChanged()
    {
      // Ignored while a preset is being applied.
      if (!_isApplyingPreset)
        SyncSelectedPresetAndReportDeselection();
    }

    // Reports just the deselection (drag that breaks the preset); other transitions
    // fire AtmospherePresetSelected once the new highlight is in place.
    private void SyncSelectedPresetAndReportDeselection()
    {
      // The state is captured before syncing, so only an active-to-none change is reported. A null
      // _presets gives false here, so the later dereference is never reached.
      var wasActive = _presets?.SelectedPreset != null;
      SyncSelectedPreset();
      if (wasActive && _presets.SelectedPreset == null)
        SendAnalyticsEvent(AnalyticsEventsEnum.AtmospherePresetSelected, NoneModeAnalyticsValue);
    }

    // Resolve from preset (not highlight), since first apply fires before SyncSelectedPreset.
    private static string GetModeAnalyticsValue(AtmospherePresetEnum preset) => preset switch
    {
      AtmospherePresetEnum.GroundFog => "ground_fog",
      AtmospherePresetEnum.WispyFog => "wispy_fog",
      AtmospherePresetEnum.HeavyFog => "heavy_fog",
      _ => NoneModeAnalyticsValue,
    };

    private void SyncSelectedPreset()
    {
      if (_presets == null)
        return;
      // The first preset in the table's order whose values all match wins. No match passes null,
      // which clears the highlight.
      AtmospherePresetEnum? match = null;
      foreach (var preset in AtmospherePresetValues.All)
      {
        if (!IsPresetApplied(preset))
          continue;
        match = preset;
        break;
      }
      _presets.SetSelectedPreset(match);
    }

    private bool IsPresetApplied(AtmospherePresetEnum preset)
    {
      var values = AtmospherePresetValues.Get(preset);
      // With no resolved preset effects, no preset counts as applied. Parameters without an effect
      // or DTO are skipped, so a preset matches on the resolvable subset only.
      if (values == null || _presetEffects.Count == 0)
        return false;
      foreach (var effect in _presetEffects)
      {
        if (!values.TryGetValue(effect.ParamName, out var presetValue))
          continue;
        var effectDto = GetEffectDTO(effect.ParamName, effect.EffectName);
        if (effectDto == null)
          continue;
        if (effectDto.Value.IsNotCloseTo(ToModelValue(presetValue, effectDto)))
          return false;
      }
      return true;
    }

    /// <summary>
    /// Uses the DTO's optional converter (called with a float) and clamps the result to the DTO
    /// range. With no converter and a MaxValue of 200, a preset value of 300 becomes 200.
    /// </summary>
    private static double ToModelValue(double miplValue, IEffectDTO effect)
    {
      var modelValue = effect.ConverterToModel?.Invoke((float)miplValue, effect) ?? miplValue;
      return Math.Clamp(modelValue, effect.MinValue, effect.MaxValue);
    }

    private void UpdateAmount()
    {
      if (_amount == null)
        return;
      // The joystick is enabled only when the percentage is above zero.
      var amount = ToPercent(_amount, _amount.Value);
      if (_depthControl != null)
        _depthControl.Amount = amount;
      // Disable joystick at zero amount.
      if (_positionControl != null)
        _positionControl.IsEnabled = amount > 0;
    }

    private void UpdateDistance()
    {
      if (_depthControl == null || _distance == null)
        return;
      _depthControl.Distance = _distance.Value;
    }

    private void OnControlPositionChanged(Point position)
    {
      // Both position DTOs are required; otherwise the gesture is dropped.
      if (!TryGetPositionDTOs(out var dtoX, out var dtoZ))
        return;
      // Previous values come from the effect models, before anything is written.
      var previousX = _positionX.Value;
      var previousZ = _positionZ.Value;
      var x = Math.Clamp(position.X, dtoX.MinValue, dtoX.MaxValue);
      var z = Math.Clamp(position.Y, dtoZ.MinValue, dtoZ.MaxValue);
      var currentValues = new Dictionary<IEffectDTO, double> { [dtoX] = x, [dtoZ] = z };
      // The edit is ensured before either branch, so a preview on release still has an edit to
      // target.
      CreateEditIfNeed();
      // Unchanged position: apply as preview only so no duplicate edit is created.
      if (previousX.IsCloseTo(x) && previousZ.IsCloseTo(z))
      {
        SetEffectParameters(currentValues, null, true);
        return;
      }
      // The commit carries the previous values, and the models are then given the same clamped
      // values.
      var previousValues = new Dictionary<IEffectDTO, double> { [dtoX] = previousX, [dtoZ] = previousZ };
      SetEffectParameters(currentValues, previousValues, false);
      _positionX.SetVisualValue(x);
      _positionZ.SetVisualValue(z);
    }

    // Preview during joystick drag; commit follows from OnControlPositionChanged on release.
    private void OnControlPositionPreviewChanged(Point position)
    {
      if (!TryGetPositionDTOs(out var dtoX, out var dtoZ))
        return;
      // The preview uses the same clamping as the commit, so the released value equals the last
      // previewed one.
      var x = Math.Clamp(position.X, dtoX.MinValue, dtoX.MaxValue);
      var z = Math.Clamp(position.Y, dtoZ.MinValue, dtoZ.MaxValue);
      var currentValues = new Dictionary<IEffectDTO, double> { [dtoX] = x, [dtoZ] = z };
      CreateEditIfNeed();
      SetEffectParameters(currentValues, null, true);
    }

    private bool TryGetPositionDTOs(out IEffectDTO dtoX, out IEffectDTO dtoZ)
    {
      // The out values are null whenever false is returned because a model is missing.
      dtoX = null;
      dtoZ = null;
      if (_positionX == null || _positionZ == null)
        return false;
      dtoX = GetEffectDTO(_positionX.ParamName, _positionX.EffectName);
      dtoZ = GetEffectDTO(_positionZ.ParamName, _positionZ.EffectName);
      return dtoX != null && dtoZ != null;
    }

    private void UpdatePosition()
    {
      if (_positionControl == null)
        return;
      if (_positionX != null)
        _positionControl.PositionX = _positionX.Value;
      if (_positionZ != null)
        _positionControl.PositionY = _positionZ.Value;
    }

    private void OnFilterReset()
    {
      // Only the controls are reset here; effect values are not written.
      SetDefaultValues();
      // Reset writes effects beneath any active preset highlight; clear and report it.
      SyncSelectedPresetAndReportDeselection();
    }

    private void SetDefaultValues()
    {
      // A missing effect falls back to 0 for the amount, distance and both positions.
      var amount = _amount == null ? 0 : ToPercent(_amount, _amount.DefaultValue);
      if (_depthControl != null)
      {
        _depthControl.IsUpdatingFromControl = false;
        _depthControl.Amount = amount;
        _depthControl.Distance = _distance?.DefaultValue ?? 0;
      }
      if (_positionControl != null)
      {
        _positionControl.IsUpdatingFromControl = false;
        _positionControl.IsEnabled = amount > 0;
        _positionControl.PositionX = _positionX?.DefaultValue ?? 0;
        _positionControl.PositionY = _positionZ?.DefaultValue ?? 0;
      }
    }

    // Maps the effect value onto a 0-100 % scale.
    private static double ToPercent(EffectModel effect, double value)
    {
      // An empty or inverted range returns 0 to avoid dividing by zero, and the clamp caps the
      // result. For example, min 0, max 200 and value 50 give 50 / 200 × 100 = 25.
      var range = effect.MaxValue - effect.MinValue;
      if (range <= 0)
        return 0;
      return Math.Clamp((value - effect.MinValue) / range * AmountPercentMax, 0, AmountPercentMax);
    }

    private void OnStartGenerateDepthMask()
    {
      // The pending flag pairs each Started notice with exactly one Completed; repeated starts and
      // finishes are ignored. Finishing comes from mask generation, collapse or dispose, whichever
      // happens first.
      if (_isDepthMaskPending)
        return;
      _isDepthMaskPending = true;
      // The filter type's text identifies the source of the status notice.
      _processingStatusReporter.NotifyStatusChanged(ProcessingType.DepthMask, ProcessingStatusEnum.Started, FilterType.ToString());
    }

    private void OnFinishGenerateDepthMask()
    {
      if (!_isDepthMaskPending)
        return;
      _isDepthMaskPending = false;
      _processingStatusReporter.NotifyStatusChanged(ProcessingType.DepthMask, ProcessingStatusEnum.Completed, FilterType.ToString());
    }

    /// <inheritdoc />
    public override void Dispose()
    {
      // Close any pending depth-mask status so no Started notice outlives the filter.
      OnFinishGenerateDepthMask();
      // Unsubscribe before disposing the depth control.
      Unsubscribe();
      // The fields are nulled after disposal, so later null-checked calls skip the controls.
      _depthControl?.Dispose();
      _depthControl = null;
      _positionControl = null;
      // The base dispose runs last, after this class has released its own handlers.
      base.Dispose();
    }

    private readonly IEventAggregator _eventAggregator;
    private readonly IImageComposerStorage _composerStorage;
    private readonly IProcessingStatusReporter _processingStatusReporter;
    private readonly EffectModel _amount;
    private readonly EffectModel _distance;
    private readonly EffectModel _positionX;
    private readonly EffectModel _positionZ;
    /// <summary>
    /// Both fields are set in GetFilterItems and cleared in Dispose.
    /// </summary>
    private DepthControlViewModel _depthControl;
    private XYPositionControlViewModel _positionControl;
    private AtmospherePresetsViewModel _presets;
    /// <summary>
    /// Starts empty, so Subscribe, Unsubscribe and IsPresetApplied work even before GetFilterItems
    /// runs.
    /// </summary>
    private List<EffectModel> _presetEffects = new();
    /// <summary>
    /// True between a Started notice and its matching Completed notice.
    /// </summary>
    private bool _isDepthMaskPending;
    // Suppress OnPresetEffectValueChanged while a preset writes its effect values.
    private bool _isApplyingPreset;
  }
}
