namespace Common.Infrastructure.Common.CrashLogging
{
    /// <summary>
    /// Where a captured exception came from; sent with it as a tag.
    /// </summary>
    public enum CrashType
    {
        Unknown,
        TasksManager
    }
}
