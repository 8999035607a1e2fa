namespace Common.Core.Interfaces.Presets
{
    /// <summary>
    /// Loads the presets from their files.
    /// </summary>
    public interface IPresetLoader
    {
    }
}
