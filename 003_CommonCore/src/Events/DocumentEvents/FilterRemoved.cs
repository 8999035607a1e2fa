using Common.Core.DataModels.Filters;
using Prism.Events;

namespace Common.Core.Events.DocumentEvents
{
    /// <summary>
    /// A filter was taken off a layer.
    /// </summary>
    public class FilterRemoved : PubSubEvent<FilterRemovedParameters>
    {
    }
}
