using DBCoreWinWrapper;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models.Filtering.ImagesFilters;

namespace Luminar.DAM.Core.Models.Nodes
{
    /// <summary>
    /// The smart filter that shows the images of the last search.
    /// </summary>
    public class RecentlySearchedNodeModel : SmartFilterNodeModel
    {
        public RecentlySearchedNodeModel(DefaultSmartFiltersEnum type, CatalogNodeModel parent, INodeManager nodeManager, DBSmartFilterWrapper dbSmartFilter,
            DBImageSelectWrapper selectQuery, ContainerEventManager containerEventManager)
            : base(type, parent, nodeManager, dbSmartFilter, selectQuery, containerEventManager)
        {
        }

        /// <summary>
        /// Whether the search was a smart (meaning) search, whose images keep their best-match order.
        /// </summary>
        public bool IsSmartSearch => (ImagesFilter as SearchImagesFilter)?.IsSmartSearch == true;
    }
}
