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

        /// <summary>
        /// The same flags under the names the editor core uses, and its preview reads.
        /// </summary>
        Default = 0,
        RawDevelopApply = APPLY_RAW_DEVELOP,
        Preview = 4,
        FastRawPreview = 8,
    }
}
