using System.Collections.Generic;

namespace Luminar.Filters.Interfaces
{
    /// <summary>
    /// Keeps the texture items a texture filter lists.
    /// </summary>
    public interface ITexturesStorage
    {
        List<ITextureItem> AllTextureItems { get; }

        void UpdateAllItems(IEnumerable<ITextureItem> allTextureItems);
    }
}
