namespace Common.Core.Presets
{
    /// <summary>
    /// Saves the user's presets.
    /// </summary>
    public class PresetSaver : IPresetSaver
    {
    }
}
