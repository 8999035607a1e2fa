namespace Luminar.UI.Enums
{
    /// <summary>
    /// What became of one image of an export.
    /// </summary>
    public enum ExportImageResultEnum
    {
        Saved,
        Skipped,
        UserCancel,
        RenderFailed,
        SystemFailed
    }
}
