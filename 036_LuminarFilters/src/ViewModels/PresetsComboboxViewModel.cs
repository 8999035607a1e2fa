/*
 * Drives a combobox of presets read from the filter's expanded "Presets" data for the JPG layer
 * info, and keeps its selection in step with the filter's effect values. The constructor loads the
 * presets, captures a fixed list of effects looked up with EffectName, builds the display list and
 * the caption-to-name map, subscribes to each captured effect and computes the first match. Every
 * value change reruns UpdateCurrentPresetName, which picks the first fitting preset or falls back
 * to "Custom". Choosing a preset writes only the differing values back through the model.
 */
using Common.Infrastructure.Extensions;
using Common.MVVM;
using Common.Localizer.Helpers;
using Luminar.Filters.Models;
using Luminar.Filters.ViewModels.Base;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using Common;
using Common.Core;
using Common.Core.DataModels;
using Common.Core.DataModels.Layers;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.TransferModels;
using Common.UI.Commands;
using System;
using System.Collections.ObjectModel;
using Common.Infrastructure.Logics.Special;
using Common.Core.Interfaces.Filters;
using Prism.Commands;

namespace Luminar.Filters.ViewModels
{
    public class PresetsComboboxViewModel : BaseFilterItem
    {
        #region Fields

        private readonly FilterModel _filterModel;

        /// <summary>
        /// Second argument to every effect lookup in this class, alongside the parameter name.
        /// </summary>
        private const string EffectName = "MIPLBlueHourEffect";

        /// <summary>
        /// Preset entries with this name are kept untranslated, so their caption key is the same in
        /// every language.
        /// </summary>
        private const string SeparatorName = "separator";

        private readonly List<EffectModel> _presetEffects;

        /// <summary>
        /// Maps each translated preset caption to its raw preset name; filled by InitPresets.
        /// </summary>
        private Dictionary<string, string> _presets;

        /// <summary>
        /// This preset also matches whenever every tracked effect sits at its default value.
        /// </summary>
        private static string DefaultValuesPresetName => "Mauve";

        private DelegateCommand<PresetFromParamsViewModel> _applyPresetCommand;

        /// <summary>
        /// Raw presets from the model, or an empty list when the model returns none.
        /// </summary>
        private readonly List<PresetFromParameters> _layerPresets;

        #endregion

        #region Properties

        public ObservableCollection<PresetFromParamsViewModel> PresetNames { get; set; }

        public PresetFromParamsViewModel CurrentPreset { get; private set; }

        public int CurrentPresetIndex => GetCurrentIndex();

        public ICommand ApplyPresetCommand => _applyPresetCommand ?? (_applyPresetCommand = new DelegateCommand<PresetFromParamsViewModel>(ApplyPresetCommandExecute));

        #endregion

        #region Constructors

        public PresetsComboboxViewModel(FilterModel filterModel)
        {
            _filterModel = filterModel;
            // Order matters: the presets and tracked effects must be loaded before the display
            // list, the subscriptions and the first match that read them.
            _layerPresets = GetPresets();

            _presetEffects = GetEffects().ToList();

            PresetNames = GetPresetsFromParams().ToObservableCollection();
            
            SubscribePresetEffectsChanged();
            InitPresets();
            UpdateLayerInfo();
        }

        private List<PresetFromParameters> GetPresets()
        {
            // Any result that is not a List<PresetFromParameters>, null included, gives an empty
            // list.
            return _filterModel.GetExpandedFilterData("Presets", DefaultLayerInfo.JpgLayerInfo) is List<PresetFromParameters> presets
                ? presets
                : new List<PresetFromParameters>();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Dictionary.Add throws when two presets translate to the same caption, so captions must
        /// be unique.
        /// </summary>
        private void InitPresets()
        {
            _presets = new Dictionary<string, string>();
            foreach (var preset in _layerPresets)
            {
                var name = GetTranslatedPresetName(preset.Name);
                _presets.Add(name, preset.Name);
            }
        }

        private static string GetTranslatedPresetName(string presetName)
        {
            return presetName == SeparatorName
                ? SeparatorName
                : presetName.Translate();
        }

        /// <summary>
        /// Returns -1 when the current name is not in the list, which is the case for "Custom"
        /// unless a preset carries that name.
        /// </summary>
        private int GetCurrentIndex()
        {
            return PresetNames.ToList().FindIndex(x => x.OriginalName == CurrentPreset.OriginalName);
        }

        /// <summary>
        /// Starts from a fresh "Custom" entry with an empty brush, matches it against the presets,
        /// then notifies the list, the selection and its index.
        /// </summary>
        public void UpdateLayerInfo()
        {
            CurrentPreset = new PresetFromParamsViewModel("Custom", new SolidColorBrush());
            UpdateCurrentPresetName();

            RaisePropertyChanged(nameof(PresetNames));
            RaisePropertyChanged(nameof(CurrentPreset));
            RaisePropertyChanged(nameof(CurrentPresetIndex));
        }
        
        private IEnumerable<PresetFromParamsViewModel> GetPresetsFromParams()
        {
            return _layerPresets.Select(preset => new PresetFromParamsViewModel(preset.Name, preset.Background)).ToList();
        }

        /// <summary>
        /// Resets the selection to "Custom" with no background, then takes the first preset that
        /// fits. The default preset fits when every tracked effect is at its default; any other
        /// preset fits when it has a valued entry and each valued key finds an effect close to it,
        /// Amount excepted. For a preset {SkyExposure 0.5, Amount 1.0}, current values SkyExposure
        /// 0.5 and Amount 0.3 still select it.
        /// </summary>
        private void UpdateCurrentPresetName()
        {
            // First check custom preset name, because when some value changes on previous step, then CurrentPreset.OriginalName will be custom.
            // Just sync compared presets
            var oldName = CurrentPreset.OriginalName;
            CurrentPreset.OriginalName = "Custom";
            CurrentPreset.Background = null;
            foreach (var preset in _layerPresets.OrEmptyIfNull())
            {
                if (preset.Name == DefaultValuesPresetName &&
                    IsDefaultValuesPreset())
                {
                    CurrentPreset.OriginalName = preset.Name;
                    CurrentPreset.Background = preset.Background;
                    break;
                }

                // A preset without any valued entry is never matched by its values.
                if (preset.Preset?.Where(ec => ec.Value.HasValue).ToList() is { Count: > 0 } presetEffects)
                {
                    var result = true;
                    foreach (var presetEffect in presetEffects)
                    {
                        // A key with no matching effect rules the whole preset out.
                        var effect = _filterModel.GetEffect(presetEffect.Key, EffectName);
                        if (effect == null)
                        {
                            result = false;
                            break;
                        }

                        // Amount is left out of the comparison, so a preset stays selected after
                        // its amount is changed.
                        if (effect.ParamName != nameof(Filter.GradualFilter.Amount))
                        {
                            var isEqual = !presetEffect.Value.HasValue ||
                                          effect.Value.IsCloseTo(presetEffect.Value.Value);

                            if (!isEqual)
                            {
                                result = false;
                                break;
                            }
                        }
                    }

                    if (result)
                    {
                        CurrentPreset.OriginalName = preset.Name;
                        CurrentPreset.Background = preset.Background;
                        break;
                    }
                }
            }

            // Notifies when the name changed, and always while the result is "Custom".
            if (oldName != CurrentPreset.OriginalName || 
                CurrentPreset.OriginalName == "Custom")
            {
                RaisePropertyChanged(nameof(CurrentPreset));
                RaisePropertyChanged(nameof(CurrentPresetIndex));
            }
        }

        /// <summary>
        /// The map is keyed by translated caption, so the lookup uses Caption; choosing the preset
        /// that is already current does nothing.
        /// </summary>
        private void ApplyPresetCommandExecute(PresetFromParamsViewModel preset)
        {
            var presetId = _presets[preset.Caption];
            if (preset.OriginalName != CurrentPreset.OriginalName)
            {
                ApplyPreset(presetId, preset.Caption);
            }
        }

        private void ApplyPreset(string presetId, string presetName)
        {
            try
            {
                // A null or unknown preset name ends the call without changes.
                if (presetId == null || _layerPresets == null || _layerPresets.All(x => x.Name != presetId))
                {
                    return;
                }

                var currentPreset = _layerPresets.First(x => x.Name == presetId).Preset;
                var prevChangedEffects = new Dictionary<IEffectDTO, double>();
                var changedEffects = new Dictionary<IEffectDTO, double>();

                // Only valued entries whose effect exists and whose current value differs are
                // collected, each paired with its current value, so unchanged effects are not
                // written. Unlike the matching step, Amount is written here.
                foreach (var presetEffect in currentPreset.Where(ec => ec.Value.HasValue))
                {
                    var effect = _filterModel.GetEffectDTO(presetEffect.Key, EffectName);
                    if (effect != null)
                    {
                        if (presetEffect.Value.HasValue)
                        {
                            if (!effect.Value.IsCloseTo(presetEffect.Value.Value))
                            {
                                prevChangedEffects.Add(effect, effect.Value);
                                changedEffects.Add(effect, presetEffect.Value.Value);
                            }
                        }
                    }
                }

                // New and previous values are handed to the model together in a single call.
                _filterModel.SetEffectParameters(changedEffects, prevChangedEffects);
                // The raw preset name is stored here; the next value change syncs it again
                // through UpdateCurrentPresetName.
                CurrentPreset.OriginalName = presetId;
                
                RaisePropertyChanged(nameof(CurrentPreset));
                RaisePropertyChanged(nameof(CurrentPresetIndex));
            }
            catch (OperationCanceledException) 
            {
            }
        }

        /// <summary>
        /// True when every tracked effect is close to its own default value.
        /// </summary>
        private bool IsDefaultValuesPreset()
        {
            return _presetEffects.All(effect => effect.Value.IsCloseTo(effect.DefaultValue));
        }

        /// <summary>
        /// Looks up thirteen parameters in this fixed order with EffectName; the constructor
        /// materialises them once into _presetEffects.
        /// </summary>
        private IEnumerable<EffectModel> GetEffects()
        {
            yield return _filterModel.GetEffect(nameof(Filter.GradualFilter.Amount), EffectName);
            yield return _filterModel.GetEffect(nameof(Filter.GradualFilter.SkyExposure), EffectName);
            yield return _filterModel.GetEffect(nameof(Filter.GradualFilter.Temperature), EffectName);
            yield return _filterModel.GetEffect(nameof(Filter.GradualFilter.Tint), EffectName);
            yield return _filterModel.GetEffect(nameof(Filter.GradualFilter.DawnAmount), EffectName);
            yield return _filterModel.GetEffect(nameof(Filter.GradualFilter.DawnSize), EffectName);
            yield return _filterModel.GetEffect(nameof(Filter.GradualFilter.DawnTemperature), EffectName);
            yield return _filterModel.GetEffect(nameof(Filter.GradualFilter.DawnTint), EffectName);
            yield return _filterModel.GetEffect(nameof(Filter.GradualFilter.DawnExpAmount), EffectName);
            yield return _filterModel.GetEffect(nameof(Filter.GradualFilter.SceneShade), EffectName);
            yield return _filterModel.GetEffect("Relighting Saturation", EffectName);
            yield return _filterModel.GetEffect("Relight Human", EffectName);
            yield return _filterModel.GetEffect(nameof(Filter.GradualFilter.Feathering), EffectName);
        }

        /// <summary>
        /// Maps each tracked effect's parameter name to its default value; a repeated parameter
        /// name would make Add throw.
        /// </summary>
        private Dictionary<string, double?> GetDefaultValuesPreset()
        {
            var result = new Dictionary<string, double?>();
            foreach (EffectModel effect in _presetEffects)
            {
                result.Add(effect.ParamName, effect.DefaultValue);
            }

            return result;
        }

        /// <summary>
        /// Each tracked effect reruns the preset match on every value change.
        /// </summary>
        private void SubscribePresetEffectsChanged()
        {
            foreach (EffectModel effect in _presetEffects)
            {
                effect.ValueChanged += EffectOnValueChanged;
            }
        }

        private void EffectOnValueChanged()
        {
            UpdateCurrentPresetName();
        }

        #endregion
    }
}
