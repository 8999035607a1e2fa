namespace Luminar.Filters.Interfaces
{
    /// <summary>
    /// A texture offered in a filter's texture list.
    /// </summary>
    public interface ITextureItem
    {
        string Name { get; }

        string Category { get; }

        /// <summary>
        /// The texture's file, or what stands for it.
        /// </summary>
        string FullName { get; }

        /// <summary>
        /// Whether the user added the texture.
        /// </summary>
        bool IsCustom { get; }
    }
}
