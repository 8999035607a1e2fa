namespace Common.BatchProcessing.Enums
{
    /// <summary>
    /// The pages of the batch dialog.
    /// </summary>
    public enum BatchNavigationEnum
    {
        Load,
        Settings,
        Processing,
        Error,
        ErrorList,
        Finish
    }
}
