namespace MiplWrapper
{
    /// <summary>
    /// Result of starting the image engine.
    /// </summary>
    public enum MiplInitErrorCode
    {
        NoError,
        DataFolderNotFound,
    }
}
