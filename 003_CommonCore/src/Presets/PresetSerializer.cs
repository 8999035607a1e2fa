using Common.Core.Interfaces.Presets;

namespace Common.Core.Presets
{
    /// <summary>
    /// Writes and reads a preset's file.
    /// </summary>
    public class PresetSerializer : IPresetSerializer
    {
    }
}
