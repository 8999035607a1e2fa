namespace MiplWrapper
{
    /// <summary>
    /// The configuration the image engine is started in.
    /// </summary>
    public enum MiplContext
    {
        ContextNonLr,
        ContextLrMac5,
    }
}
