namespace Common.Enums.Analytics
{
    /// <summary>
    /// What the user did in the popup shown when an export finished.
    /// </summary>
    public enum ExportPostActionEnum
    {
        Show,
        Copy,
        Close
    }
}
