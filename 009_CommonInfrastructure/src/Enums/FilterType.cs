namespace Common.Infrastructure.Enums
{
    /// <summary>
    /// The kind of an editing tool. Members come in with the parts that name them.
    /// </summary>
    public enum FilterType
    {
    }
}
