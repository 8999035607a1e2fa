namespace Common.Infrastructure.Enums
{
    /// <summary>
    /// The kind of an effect, carried by each effect of a filter. No file names a kind yet.
    /// </summary>
    public enum Effects
    {
    }
}
