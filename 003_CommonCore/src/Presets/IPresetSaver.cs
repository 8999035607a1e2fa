namespace Common.Core.Presets
{
    /// <summary>
    /// Saves the open image's edits as a preset.
    /// </summary>
    public interface IPresetSaver
    {
    }
}
