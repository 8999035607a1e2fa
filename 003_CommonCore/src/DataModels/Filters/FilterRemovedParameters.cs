namespace Common.Core.DataModels.Filters
{
    /// <summary>
    /// The layer a filter was taken off and the filter's id.
    /// </summary>
    public class FilterRemovedParameters
    {
        public FilterRemovedParameters(uint layerID, uint filterID)
        {
            LayerID = layerID;
            FilterID = filterID;
        }

        public uint LayerID { get; }

        public uint FilterID { get; }
    }
}
