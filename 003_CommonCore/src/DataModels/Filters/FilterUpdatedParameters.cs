using Common.Core.Interfaces.Filters;

namespace Common.Core.DataModels.Filters
{
    /// <summary>
    /// The layer of an updated filter and the filter as it now is.
    /// </summary>
    public class FilterUpdatedParameters
    {
        public FilterUpdatedParameters(uint layerID, IFilterDTO filter)
        {
            LayerID = layerID;
            Filter = filter;
        }

        public uint LayerID { get; }

        public IFilterDTO Filter { get; }
    }
}
