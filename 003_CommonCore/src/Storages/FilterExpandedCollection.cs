using Common.Infrastructure.Enums;

namespace Common.Core.Storages
{
    /// <summary>
    /// Extra data a filter's panel shows for each kind of layer. No filter of this program carries any.
    /// </summary>
    public static class FilterExpandedCollection
    {
        /// <summary>
        /// The filter's extra data for the kind of layer, or null when it has none.
        /// </summary>
        public static object GetFilterExpandedData(Filters filterType, EffectInfoTypeEnum effectInfoType)
        {
            return null;
        }
    }
}
