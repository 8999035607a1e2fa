namespace Common.Infrastructure.Enums
{
    /// <summary>
    /// How an export, share or save ended.
    /// </summary>
    public enum ExportResultEnum
    {
        Success,
        Error,
        UserCancel,
        TrialError,
        Export,
        SaveComplited
    }
}
