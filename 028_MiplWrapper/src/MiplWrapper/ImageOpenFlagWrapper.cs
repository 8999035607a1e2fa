namespace MiplWrapper
{
    /// <summary>
    /// How a file is opened; flags that combine.
    /// </summary>
    [System.Flags]
    public enum ImageOpenFlagWrapper
    {
        NEW_RAW_READ = 1,
        APPLY_RAW_DEVELOP = 2,
    }
}
