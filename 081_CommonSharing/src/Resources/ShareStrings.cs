namespace Common.Sharing.Resources
{
    /// <summary>
    /// The sharing's texts.
    /// </summary>
    public static class ShareStrings
    {
        public static string ProgressExportImage => "Exporting image...";
    }
}
