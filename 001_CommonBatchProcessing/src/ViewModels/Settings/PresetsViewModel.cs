/*
 * Lists every preset of every group in the presets storage resolved from the container, and
 * mirrors one PresetsSettings. Init selects the preset whose Uuid matches and copies the amount.
 * Edits stay in the view model until UpdateSettings writes them back.
 */
using System.Collections.Generic;
using System.Linq;
using Common.BatchProcessing.DataModels;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.ApplicationEnvironment;
using Common.MVVM;
using Unity;

namespace Common.BatchProcessing.ViewModels.Settings
{
    /// <summary>
    /// The preset applied to every image, chosen among the program's presets, and its amount in
    /// percent. UpdateSettings writes the choice back into the settings.
    /// </summary>
    public class PresetsViewModel : ObservableItem
    {
        private PresetsSettings _settings;
        private IFiltersGroupDTO _selectedPreset;
        private int _presetAmount;

        public PresetsViewModel()
        {
            var storage = IOContainer.Instance.Resolve<IPresetsStorage>();
            // The list is flattened once, at construction, so presets added to the storage later
            // do not appear in it.
            Presets = storage.GetGroups().SelectMany(group => storage.GetPresetsGroup(group.Id)).ToList();
        }

        public List<IFiltersGroupDTO> Presets { get; }

        public IFiltersGroupDTO SelectedPreset
        {
            get => _selectedPreset;
            set => SetProperty(ref _selectedPreset, value);
        }

        public int PresetAmount
        {
            get => _presetAmount;
            set => SetProperty(ref _presetAmount, value);
        }

        public PresetsViewModel Init(PresetsSettings settings)
        {
            _settings = settings;
            // When no preset carries the stored Uuid, SelectedPreset becomes null.
            SelectedPreset = Presets.FirstOrDefault(preset => preset.Uuid == settings.PresetUuid);
            PresetAmount = settings.Amount;
            return this;
        }

        public void UpdateSettings()
        {
            // With nothing selected, the stored Uuid is set to null.
            _settings.PresetUuid = SelectedPreset?.Uuid;
            _settings.Amount = PresetAmount;
        }
    }
}
