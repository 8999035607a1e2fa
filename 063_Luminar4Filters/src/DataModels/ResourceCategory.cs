using System.Collections.Generic;
using System.Linq;
using Luminar.Filters.Interfaces;

namespace Luminar4.Filters.DataModels
{
    /// <summary>
    /// The textures of one category and the scene tags that describe it, most telling first.
    /// </summary>
    public class ResourceCategory
    {
        public ResourceCategory(IEnumerable<ITextureItem> resources, IReadOnlyList<string> tags)
        {
            Resources = resources.ToList();
            Tags = tags ?? new List<string>();
        }

        public IReadOnlyList<ITextureItem> Resources { get; }

        public IReadOnlyList<string> Tags { get; }
    }
}
