using System.Collections.Generic;
using Common.Core.Interfaces.Filters;

namespace Luminar.Filters.DataModels.Args
{
    /// <summary>
    /// The type of arguments to update the preset
    /// </summary>
    internal class UpdatePresetArgs
    {
        /// <summary>
        /// The <see cref="EffectsGroupDescription"/> that has to be updated
        /// </summary>
        public string PresetEffectsGroupName { get; }

        /// <summary>
        /// The new name of the <see cref="EffectsGroupDescription"/> that has to be updated
        /// </summary>
        public string PresetName { get; }

        /// <summary>
        /// The updated preset
        /// </summary>
        public List<(IEffectDTO EffectDTO, double Strength)> FilterPreset { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdatePresetArgs"/> class
        /// </summary>
        /// <param name="presetEffectsGroupName">The <see cref="EffectsGroupDescription"/> that has to be updated</param>
        /// <param name="presetName">The new name of the <see cref="EffectsGroupDescription"/> that has to be updated</param>
        /// <param name="filterPreset">The updated preset</param>
        public UpdatePresetArgs(string presetEffectsGroupName, string presetName, List<(IEffectDTO, double)> filterPreset)
        {
            // Stores the arguments as given, without null checks or copies.
            PresetEffectsGroupName = presetEffectsGroupName;
            PresetName = presetName;
            // The caller's list is kept by reference, so later changes to it show through this
            // property.
            FilterPreset = filterPreset;
        }
    }
}
