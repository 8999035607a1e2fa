using System.Collections.Generic;
using Luminar.Filters.Interfaces;

namespace Luminar4.Filters.Models.Textures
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
