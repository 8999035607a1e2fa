/*
 * Presents an InstrumentControlDataModel as a slider effect. The name is translated from the data
 * model, and the range and default come from it. One stored value is served as Value, ValueUI and
 * ValueModel. UpdateValue and PreviewUpdateValue send values to the data model's delegates, while
 * the Set methods only change the stored value and raise events. IsValueChanged records whether
 * the value differs from the default. Several interface members are fixed or do nothing: the
 * slider is never hidden, always enabled and has no parameter or effect name.
 */
using Common.Core.Interfaces.Filters;
using Common.Filters.Interfaces;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics.Special;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.Web.Helpers;
using Luminar5.UI.DataModels;
using MiplWrapper;
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Luminar5.UI.Models.RightPanel.Instruments;

public class InstrumentSliderModel : ObservableItem, ISliderEffectModel, IAnalyticsSender {
    /// <summary>
    /// Shows no decimals, so 12.6 is displayed as "13".
    /// </summary>
    private const string DefaultValueFormat = "{0:0.}";
    
    private readonly InstrumentControlDataModel _instrumentControlModel;
    private double _value;
    private string? _titleOfExpander;

    public event Action? ValueChanged;
    public event Action? ValueUIChanged;
    public event Action? ValueModelChanged;
    public event Action<bool>? IsEnabledChanged;
    public event Action<string>? ValueChangedByUser;
    public event Action? ValueReset;
            
    public bool IsEnabled { get; } = true;

    public InstrumentSliderModel(InstrumentControlDataModel instrumentControlModel) {
        _instrumentControlModel = instrumentControlModel.OrThrowIfNull();
        Name = TranslatorExtension.Translate(_instrumentControlModel.Name);
        SliderBackground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#505253"));
        Init();
    }
    
    public bool IsValueChanged { get; private set; }
    public bool IsHidden => false;
    public string ParamName => string.Empty;
    public string EffectName => string.Empty;
    public string Name { get; }
    public double MinValue => _instrumentControlModel.MinValue;
    public double MaxValue => _instrumentControlModel.MaxValue;
    public double DefaultValue => _instrumentControlModel.DefaultValue;
    public bool IsBackgroundGradient => false;

    public double Value {
        get => _value;
        // Only an exact change does anything: it marks the value as changed and raises
        // ValueChanged. Setting an equal value raises nothing.
        private set {
            if (_value != value) {
                _value = value;
                IsValueChanged = true;
                RaiseValueChanged();
            }
        }
    }

    public double ValueUI => _value;
    public double ValueModel => _value;
    public Brush SliderBackground { get; }
    public string ValueFormatString => DefaultValueFormat;
    public string? TitleOfExpander => _titleOfExpander;

    public void PreviewUpdateValue(double nextValue, OverlayPixelsTypeEnum pixelsType = default) {
        // A preview goes only to the data model. The stored value, the changed flag and all events
        // stay as they are.
        _instrumentControlModel.PreviewValueUpdated.Invoke(nextValue);
    }

    public void UpdateValue(double value, bool saveToHistory = true, bool clearCache = false) {
        // The data model's ValueUpdated runs even when the value is unchanged, although
        // ValueChanged then does not fire.
        Value = value;
        _instrumentControlModel.ValueUpdated.Invoke(value);
    }

    public void SetVisualValue(double value) {
        Value = value;
        // The flag is recomputed with a tolerance after the setter may have set it to true. For
        // example, with a default of 0, setting 0.000001 ends with IsValueChanged false.
        // ValueChanged can fire twice in one call.
        IsValueChanged = Value.IsNotCloseTo(DefaultValue, 1e-05);
        RaiseValueChanged();
    }

    public void SetDefaultValue() {
        // ValueReset fires after Reset, so its listeners see the default value and the cleared
        // flag.
        Reset();
        ValueReset?.Invoke();
    }

    public void UpdateEnabled(List<IEffectDTO> effects) {
    }

    public void Reset() {
        Value = DefaultValue;
        // The setter marks the value as changed, so the flag is cleared only after the setter has
        // run. ValueChanged is raised even if the value was already the default.
        IsValueChanged = false;
        RaiseValueChanged();
    }

    private void RaiseValueChanged() {
        ValueChanged?.Invoke();
    }

    private void Init() {
        // The field is written directly, so the setter and its event are skipped during
        // construction. The flag then evaluates to false.
        _value = DefaultValue;
        IsValueChanged = Value.IsNotCloseTo(DefaultValue, 1e-05);
    }

    public void SetValueUI(double value) {
        // ValueUIChanged fires on every call, while ValueChanged fires only if the value actually
        // differs.
        Value = value;
        ValueUIChanged?.Invoke();
    }

    public void SetValueModel(double value) {
        // Like SetValueUI, but it signals ValueModelChanged.
        Value = value;
        ValueModelChanged?.Invoke();
    }

    public void UpdateModel(IEffectDTO effect, double? customDefault = null) {
    }

    public string GetParentFilterName() {
        return Name;
    }

    public void RaiseUserChangedValue() {
    }

    /// <summary>
    /// Passes the event and its optional data straight to the shared Analytics sender.
    /// </summary>
    public void SendAnalyticsEvent(AnalyticsEventsEnum analyticsEvent, object? additionalData = null) {
        Analytics.Send(analyticsEvent, additionalData);
    }

    public void SetIsValueAffectsParent(bool isValueAffectsParent, bool isNeedSetValues) {
    }
}
