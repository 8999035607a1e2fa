namespace Luminar.DAM.Core.Models.Preview
{
    /// <summary>
    /// The previews of the presets the AI assistant suggests.
    /// </summary>
    public interface IAiAssistantPresetPreviewManager
    {
    }
}
