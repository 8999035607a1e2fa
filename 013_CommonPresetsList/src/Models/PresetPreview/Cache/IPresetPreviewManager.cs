namespace Common.PresetsList.Models.PresetPreview.Cache
{
    /// <summary>
    /// Keeps the presets' rendered previews.
    /// </summary>
    public interface IPresetPreviewManager
    {
        /// <summary>
        /// Drops every kept preview, so the next ones are rendered anew.
        /// </summary>
        void ClearCache();
    }
}
