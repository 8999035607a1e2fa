using Common.Core.Interfaces.Filters;

namespace Common.Core.DataModels.Filters
{
    /// <summary>
    /// The layer whose filters changed as a group, its new filters group and the filter to scroll
    /// to, or null.
    /// </summary>
    public class FiltersGroupChangedParameters
    {
        public FiltersGroupChangedParameters(uint layerID, IFiltersGroupDTO filtersGroup, IFilterDTO scrollToFilter)
        {
            LayerID = layerID;
            FiltersGroup = filtersGroup;
            ScrollToFilter = scrollToFilter;
        }

        public uint LayerID { get; }

        public IFiltersGroupDTO FiltersGroup { get; }

        public IFilterDTO ScrollToFilter { get; }
    }
}
