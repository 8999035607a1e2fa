namespace Common.Enums.Analytics
{
    /// <summary>
    /// Where the user removed images from the export queue.
    /// </summary>
    public enum ExportQueueRemoveSourceEnum
    {
        ContextMenu
    }
}
