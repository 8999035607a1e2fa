namespace Common.Core.Interfaces.Presets
{
    /// <summary>
    /// Writes and reads a preset's file.
    /// </summary>
    public interface IPresetSerializer
    {
    }
}
