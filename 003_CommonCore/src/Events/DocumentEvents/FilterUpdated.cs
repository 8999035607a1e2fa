using Common.Core.DataModels.Filters;
using Prism.Events;

namespace Common.Core.Events.DocumentEvents
{
    /// <summary>
    /// A filter of a layer took new settings.
    /// </summary>
    public class FilterUpdated : PubSubEvent<FilterUpdatedParameters>
    {
    }
}
