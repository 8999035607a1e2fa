using Luminar.DAM.Core.Settings;

namespace Luminar.DAM.Core.Models.Filtering.ImagesFilters
{
    /// <summary>
    /// The images filter of a node that shows images which can be reached.
    /// </summary>
    public class AccessibleImagesFilter : CatalogNodeImagesSingleFilter
    {
        public AccessibleImagesFilter(IDAMSettings settings, string extendedId) : base(settings, extendedId)
        {
        }
    }
}
