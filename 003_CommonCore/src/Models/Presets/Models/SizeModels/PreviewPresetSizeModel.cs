namespace Common.Core.Models.Presets.Models.SizeModels
{
    /// <summary>
    /// The size of the presets' previews, one for the program.
    /// </summary>
    public class PreviewPresetSizeModel
    {
    }
}
