namespace Common.Infrastructure.Enums
{
    /// <summary>
    /// The type of a filter as documents name it. No file of the editor core names a type yet.
    /// </summary>
    public enum FilterType
    {
    }
}
