namespace Common.Core.Models.Presets.Models.SizeModels
{
    /// <summary>
    /// The preview of one preset, one for the program.
    /// </summary>
    public class SinglePreviewPresetModel
    {
    }
}
