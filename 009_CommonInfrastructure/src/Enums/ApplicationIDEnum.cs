namespace Common.Infrastructure.Enums
{
    /// <summary>
    /// Which product the running program is.
    /// </summary>
    public enum ApplicationIDEnum
    {
        Unknown = 0,
        ContentSDK
    }
}
