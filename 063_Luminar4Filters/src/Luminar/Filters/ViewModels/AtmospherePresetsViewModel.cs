using System;
using Luminar.Filters.ViewModels.Base;
using Luminar4.Filters.Models.Filters;
using Prism.Commands;

namespace Luminar.Filters.ViewModels
{
    /// <summary>
    /// The Atmosphere filter's fog presets: choosing one asks for it to be applied; the preset the
    /// filter's values match is shown as chosen (none when they match none).
    /// </summary>
    public class AtmospherePresetsViewModel : BaseFilterItem
    {
        private AtmospherePresetEnum? _selectedPreset;
        private DelegateCommand<AtmospherePresetEnum?> _selectPresetCommand;

        public event Action<AtmospherePresetEnum> PresetSelected;

        public AtmospherePresetEnum? SelectedPreset
        {
            get => _selectedPreset;
            private set => SetProperty(ref _selectedPreset, value);
        }

        public DelegateCommand<AtmospherePresetEnum?> SelectPresetCommand =>
            _selectPresetCommand ??= new DelegateCommand<AtmospherePresetEnum?>(SelectPresetExecute);

        /// <summary>
        /// Shows which preset the values match, without applying it.
        /// </summary>
        public void SetSelectedPreset(AtmospherePresetEnum? preset)
        {
            SelectedPreset = preset;
        }

        private void SelectPresetExecute(AtmospherePresetEnum? preset)
        {
            if (preset.HasValue)
            {
                PresetSelected?.Invoke(preset.Value);
            }
        }
    }
}
