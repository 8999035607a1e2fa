using Common.Core.Interfaces.Presets;

namespace Common.Core.Presets
{
    /// <summary>
    /// Loads the presets from their files.
    /// </summary>
    public class PresetLoader : IPresetLoader
    {
    }
}
