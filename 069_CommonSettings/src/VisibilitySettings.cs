namespace Common.Settings
{
    /// <summary>
    /// Whether the edits tab's history hint and pro extensions hint are shown; both are until
    /// the user closes them.
    /// </summary>
    public class VisibilitySettings
    {
        public bool HistoryHintVisibility { get; set; } = true;

        public bool ProExtensionsHintVisible { get; set; } = true;
    }
}
