namespace Common.Infrastructure.Enums
{
    /// <summary>
    /// The background removal actions, sent by name to analytics.
    /// </summary>
    public enum BackgroundRemovalType
    {
        Remove
    }
}
