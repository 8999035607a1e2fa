namespace Common.Enums.Analytics
{
    /// <summary>
    /// Why an image of an export was not written.
    /// </summary>
    public enum ExportFailReasonEnum
    {
        Unknown,
        SystemError
    }
}
