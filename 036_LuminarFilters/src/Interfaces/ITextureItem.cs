namespace Luminar.Filters.Interfaces
{
    /// <summary>
    /// A texture offered in a filter's texture list.
    /// </summary>
    public interface ITextureItem
    {
        string Name { get; }

        string Category { get; }
    }
}
