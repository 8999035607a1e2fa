/*
 * Keeps a layer's white-balance presets in step with its Temperature and Tint effects. The
 * constructor loads the layer's presets, maps each translated display name to its preset
 * identifier, and subscribes to value changes on both effects. Each change matches the current
 * values against the presets again to pick a display name, falling back to a translated "Custom".
 * Applying a preset through the command writes only the values that differ from the current ones.
 * The eyedropper path converts a sampled temperature and tint and writes them through the same
 * setter.
 */
using Common.Core.DataModels;
using Common.Core.Interfaces.Filters;
using Common.Core.Models.Filters;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Localizer.Helpers;
using Luminar.Filters.Models;
using Luminar.Filters.ViewModels.Base;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Luminar.Filters.ViewModels
{
    public class ColorPickerViewModel : BaseFilterItem
    {
        private const string SeparatorName = "separator";
        private const string TemperatureParam = "Temperature";
        private const string TintParam = "Tint";

        /// <summary>
        /// Set only while CurrentPresetIndex is raised after automatic matching; while true the
        /// apply command reports that it cannot execute.
        /// </summary>
        private bool _isAutoChange;

        private readonly FilterModel _filterModel;
        private bool? _isShowPickerChecked;

        /// <summary>
        /// Keys are translated display names and values are preset identifiers; two presets
        /// translating to the same text would make Add throw in InitPresets.
        /// </summary>
        private Dictionary<string, string> _presets;
        private DelegateCommand<string> _applyPresetCommand;

        private readonly List<EffectModel> _presetEffects;
        private readonly LayerInfo _layerInfo;

        private readonly string _effectName;
        private readonly List<PresetFromParameters> _layerPresets;

        /// <summary>
        /// Identifier of the preset whose values come from the effects' defaults rather than from
        /// stored preset data.
        /// </summary>
        private static string DefaultValuesPresetName => "As Shot";

        public ICommand ApplyPresetCommand
        {
            get
            {
                return _applyPresetCommand
                       ?? (_applyPresetCommand =
                           new DelegateCommand<string>(ApplyPresetCommandExecute, ApplyPresetCommandCanExecute));
            }
        }

        /// <summary>
        /// Builds a new collection on every read, in dictionary key order.
        /// </summary>
        public ObservableCollection<string> PresetNames =>
            new ObservableCollection<string>(_presets?.Keys ?? Enumerable.Empty<string>());

        public string CurrentPresetName { get; private set; }

        /// <summary>
        /// Gives -1 when the current name is not a key, as with the "Custom" fallback unless some
        /// preset translates to the same text.
        /// </summary>
        public int CurrentPresetIndex => PresetNames?.IndexOf(CurrentPresetName) ?? -1;

        public bool? IsShowPickerChecked
        {
            get { return _isShowPickerChecked; }
            set { SetProperty(ref _isShowPickerChecked, value); }
        }

        #region Constructor

        /// <summary>
        /// Order matters: the effects must exist before subscribing and before
        /// UpdateCurrentPresetName reads them, and _layerPresets must be loaded before InitPresets
        /// walks it.
        /// </summary>
        public ColorPickerViewModel(FilterModel filterModel, LayerInfo layerInfo, string effectName)
        {
            this._filterModel = filterModel;
            this._effectName = effectName;
            this._presetEffects = GetEffects().ToList();
            this._layerInfo = layerInfo;
            SubscribePresetEffectsChanged();
            _layerPresets = GetPresets(layerInfo);
            InitPresets();
            UpdateLayerInfo();
            UpdateCurrentPresetName();
        }

        #endregion


        public override bool GetIsVisible(LayerInfo layerInfo) { return layerInfo == this._layerInfo; }

        private List<PresetFromParameters> GetPresets(LayerInfo layerInfo)
        {
            // Falls back to an empty list when the expanded data is missing or is not a
            // List<PresetFromParameters>.
            return (_filterModel.GetExpandedFilterData("Presets", layerInfo) as List<PresetFromParameters>)
                   ?? new List<PresetFromParameters>();
        }

        #region Preset Editing

        private IEnumerable<EffectModel> GetEffects()
        {
            // Yields Temperature then Tint; the constructor stores this once, so the watched
            // effects are fixed for the view model's lifetime.
            yield return _filterModel.GetEffect(TemperatureParam, _effectName);
            yield return _filterModel.GetEffect(TintParam, _effectName);
        }

        private void InitPresets()
        {
            _presets = new Dictionary<string, string>();
            foreach (PresetFromParameters presetFromParameter in _layerPresets)
            {
                // The separator entry keeps its raw name, so it stays recognisable in the display
                // list.
                string presetUIName = GetTranslatedPresetName(presetFromParameter.Name);
                _presets.Add(presetUIName, presetFromParameter.Name);
            }
        }

        private void ApplyPresetCommandExecute(string presetUiName)
        {
            // A display name that is not a key throws KeyNotFoundException here.
            string ident = _presets[presetUiName];
            if (ident != CurrentPresetName)
            {
                ApplyPreset(ident, presetUiName);
            }
        }

        private bool ApplyPresetCommandCanExecute(string presetUiName) { return presetUiName != null && !_isAutoChange; }

        public void UpdateLayerInfo()
        {
            // Every refresh turns the picker off, then re-raises the three bound properties.
            IsShowPickerChecked = false;
            UpdateCurrentPresetName();
            RaisePropertyChanged(nameof(PresetNames));
            RaisePropertyChanged(nameof(CurrentPresetName));
            RaisePropertyChanged(nameof(CurrentPresetIndex));
        }

        public void OnNavigationToModuleChanged(NavigationToViewEnum view)
        {
            IsShowPickerChecked = view == NavigationToViewEnum.EyedropperToolButton;
        }

        private Dictionary<string, double?> GetDefaultValuesPreset()
        {
            Dictionary<string, double?> res = new Dictionary<string, double?>();
            foreach (EffectModel effectModel in this._presetEffects) { res.Add(effectModel.ParamName, effectModel.DefaultValue); }

            return res;
        }

        /// <summary>
        /// Uses a tolerance comparison, so values only near the defaults still count as the default
        /// preset.
        /// </summary>
        private bool IsDefaultValuesPreset() { return _presetEffects.All(effect => effect.Value.IsCloseTo(effect.DefaultValue)); }

        private void SubscribePresetEffectsChanged()
        {
            foreach (EffectModel effect in _presetEffects) { effect.ValueChanged += EffectOnValueChanged; }
        }

        private void EffectOnValueChanged() { UpdateCurrentPresetName(); }

        private void UpdateCurrentPresetName()
        {
            string oldPresetName = CurrentPresetName;

            CurrentPresetName = TranslatorExtension.Translate("Custom");
            // The first match in list order wins. "As Shot" matches when both effects sit at their
            // defaults, whatever it stores. Any other preset matches when every non-null stored
            // value has an effect close to it. For example, {Temperature: 5500, Tint: null}
            // matches whenever temperature is near 5500, whatever the tint. A preset with no
            // non-null values never matches.
            foreach (PresetFromParameters pr in _layerPresets.OrEmptyIfNull())
            {
                if (pr.Name == DefaultValuesPresetName && IsDefaultValuesPreset())
                {
                    CurrentPresetName = TranslatorExtension.Translate(DefaultValuesPresetName);
                    break;
                }

                if (pr.Preset != null)
                {
                    var pp = pr.Preset.Where(ec => ec.Value.HasValue).ToList();
                    if (pp.Count != 0)
                    {
                        bool isOk = true;
                        foreach (KeyValuePair<string, double?> effectDataS in pp)
                        {
                            var effect = _filterModel.GetEffect(effectDataS.Key, _effectName);
                            // A stored key with no matching effect rules this preset out.
                            if (effect == null)
                            {
                                isOk = false;
                                break;
                            }

                            if (effectDataS.Value.HasValue) { isOk = effect.Value.IsCloseTo(effectDataS.Value.Value); }

                            // if a problem was found, no need to keep searching
                            if (!isOk) { break; }
                        }

                        if (isOk)
                        {
                            CurrentPresetName = TranslatorExtension.Translate(pr.Name);
                            break;
                        }
                    }
                }
            }

            // Notifies only on an actual change; the index notification is wrapped in
            // _isAutoChange so it cannot trigger the apply command.
            if (oldPresetName != CurrentPresetName)
            {
                RaisePropertyChanged(nameof(CurrentPresetName));
                _isAutoChange = true;
                RaisePropertyChanged(nameof(CurrentPresetIndex));
                _isAutoChange = false;
            }
        }

        private void ApplyPreset(string presetId, string presetName)
        {
            try
            {
                // An unknown or null identifier is ignored silently.
                if (presetId == null || _layerPresets == null || _layerPresets.All(x => x.Name != presetId))
                {
                    return;
                }

                Dictionary<string, double?> effectData = presetId == DefaultValuesPresetName
                                                             ? GetDefaultValuesPreset()
                                                             : _layerPresets.First(x => x.Name == presetId).Preset;

                // Differences are worked out against the DTO values before any value is written.
                List<(IEffectDTO, double)> valuesToChange = new List<(IEffectDTO, double)>();

                foreach (KeyValuePair<string, double?> effectDataS in effectData.Where(ec => ec.Value.HasValue))
                {
                    IEffectDTO dto = _filterModel.GetEffectDTO(effectDataS.Key, _effectName);
                    if (dto != null)
                    {
                        if (effectDataS.Value.HasValue)
                        {
                            if (!dto.Value.IsCloseTo(effectDataS.Value.Value))
                            {
                                valuesToChange.Add((dto, effectDataS.Value.Value));
                            }
                        }
                    }
                }

                foreach ((IEffectDTO, double) valueToChange in valuesToChange)
                {
                    SetEffectValue(valueToChange.Item1.ParamName, valueToChange.Item2);
                }

                // Sets the display name directly, overriding whatever name the matching produced
                // during the writes.
                CurrentPresetName = presetName;
                RaisePropertyChanged(nameof(CurrentPresetName));
                RaisePropertyChanged(nameof(CurrentPresetIndex));
            }
            catch (OperationCanceledException)
            {
                //ignore
            }
        }

        #endregion

        #region Static Helpers

        private static string GetTranslatedPresetName(string presetName)
        {
            // The separator marker is never passed to the translator.
            return presetName == SeparatorName ? SeparatorName : TranslatorExtension.Translate(presetName);
        }

        /// <summary>
        /// Only the two preset effects can be set; other parameter names are ignored. After the
        /// model write, the effect takes the value the DTO then holds, which need not equal
        /// newValue.
        /// </summary>
        private void SetEffectValue(string paramName, double newValue)
        {
            EffectModel effect = _presetEffects.FirstOrDefault(x => x.ParamName == paramName);
            if (effect != null)
            {
                IEffectDTO dto = _filterModel.GetEffectDTO(paramName, _effectName);
                if (dto != null)
                {
                    this._filterModel.SetEffectParameter(dto, newValue, 0, false, false);
                    effect.UpdateValue(dto.Value, true, false);
                    effect.SetVisualValue(dto.Value);
                }
            }
        }

        #endregion

        #region Color Pipette Picker

        /// <summary>
        /// Convert effect value and set it for TemperatureEffect and TintEffect
        /// </summary>
        /// <param name="temperatureTint">Mipl value for Temperature</param>
        public void SetTemperatureTintFromPixel(TemperatureTint temperatureTint)
        {
            // Invalid samples are dropped. Temperature goes through conversion, while tint is
            // written as sampled.
            if (temperatureTint.IsValid)
            {
                SetEffectValue(TemperatureParam, GetUITemperatureValue(temperatureTint.Temperature));
                SetEffectValue(TintParam, temperatureTint.Tint);
            }
        }

        /// <param name="temperatureMiplValue">MIPL temperature value</param>
        private double GetUITemperatureValue(double temperatureMiplValue)
        {
            // Prefers the DTO's own converter; when the DTO or its converter is missing, falls
            // back to the helper conversion on a float cast of the value.
            IEffectDTO temperatureDto = _filterModel?.GetEffectDTO(TemperatureParam, _effectName);
            return temperatureDto?.ConverterFromUIToModel?.Invoke(temperatureMiplValue, temperatureDto) ??
                   FiltersHelper.ConvertTemperatureForPickerToModel((float)temperatureMiplValue);
        }

        #endregion
    }
}
