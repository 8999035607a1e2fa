using Luminar.DAM.Core.Settings;

namespace Luminar.DAM.Core.Models.Filtering.ImagesFilters
{
    /// <summary>
    /// The images filter of one catalogue node.
    /// </summary>
    public class CatalogNodeImagesSingleFilter : CatalogNodeImagesFilter
    {
        public CatalogNodeImagesSingleFilter(IDAMSettings settings, string extendedId) : base(settings, extendedId)
        {
        }
    }
}
