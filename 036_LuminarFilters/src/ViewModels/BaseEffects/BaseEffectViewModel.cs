using System;
using Common.Infrastructure.ImageProcessing.Layers;
using Luminar.Filters.Models;
using Luminar.Filters.ViewModels.Base;
using Prism.Commands;

namespace Luminar.Filters.ViewModels.BaseEffects;

/// <summary>
/// A filter's control that is not a slider (buttons, boxes): its choice is stored through the
/// effect model. While its value does not affect the filter, a choice is kept here and stored when
/// the filter asks for it.
/// </summary>
public abstract class BaseEffectViewModel : BaseFilterItem
{
    private readonly LayerInfo? _layerInfo;
    private DelegateCommand<double?> _updateValueCommand;
    private bool _isValueAffectsParent = true;
    private double? _keptValue;

    /// <summary>
    /// Raised after each choice, whether it was stored or kept.
    /// </summary>
    public event Action ValueApplied;

    protected BaseEffectViewModel(EffectModel model, LayerInfo? layerInfo = null)
    {
        Model = model;
        _layerInfo = layerInfo;

        model.ValueChanged += OnValueChanged;
        model.IsEnabledChanged += isEnabled => IsEnabled = isEnabled;
        IsEnabled = true;
    }

    public EffectModel Model { get; }

    public string Caption => Model.Name;

    public double Value => _keptValue ?? Model.Value;

    public bool IsValueChanged => Model.IsValueChanged;

    public override bool IsEnabled
    {
        get => base.IsEnabled;
        set
        {
            base.IsEnabled = value;
            RaisePropertyChanged(nameof(IsEnabled));
        }
    }

    public DelegateCommand<double?> UpdateValueCommand => _updateValueCommand ??= new DelegateCommand<double?>(UpdateValueCommandExecute);

    public override string GetParamName() => Model.ParamName;

    public override bool GetIsVisible(LayerInfo layerInfo)
    {
        return _layerInfo == null || _layerInfo == layerInfo;
    }

    /// <summary>
    /// With isNeedSetValues, a choice kept while the value did not affect the filter is stored now.
    /// </summary>
    public void SetIsValueAffectsParent(bool isValueAffectsParent, bool isNeedSetValues)
    {
        _isValueAffectsParent = isValueAffectsParent;
        if (isValueAffectsParent && isNeedSetValues && _keptValue.HasValue)
        {
            var value = _keptValue.Value;
            _keptValue = null;
            Model.UpdateValue(value);
        }
    }

    protected virtual void UpdateValueCommandExecute(double? update)
    {
        if (update.HasValue)
        {
            UpdateValue(update.Value);
        }
    }

    protected void UpdateValue(double value, bool saveToHistory = true)
    {
        if (_isValueAffectsParent)
        {
            _keptValue = null;
            Model.UpdateValue(value, saveToHistory);
        }
        else
        {
            _keptValue = value;
            OnValueChanged();
        }

        ValueApplied?.Invoke();
    }

    private void OnValueChanged()
    {
        RaisePropertyChanged(nameof(Value));
        RaisePropertyChanged(nameof(IsValueChanged));
    }
}
