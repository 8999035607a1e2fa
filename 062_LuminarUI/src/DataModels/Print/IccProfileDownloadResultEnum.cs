namespace Luminar.UI.DataModels.Print
{
    /// <summary>
    /// How the download of a recommended ICC profile ended.
    /// </summary>
    public enum IccProfileDownloadResultEnum
    {
        Success,
        Canceled,
        Cancelled = Canceled,
        NotFound,
        Failed,
        NoConnection,
        ServerError
    }
}
