namespace Common.Infrastructure.Common.CrashLogging
{
    /// <summary>
    /// How grave a captured exception is; sent with it as a tag.
    /// </summary>
    public enum ErrorType
    {
        Error
    }
}
