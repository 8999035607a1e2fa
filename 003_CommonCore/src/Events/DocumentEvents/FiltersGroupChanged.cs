using Common.Core.DataModels.Filters;
using Prism.Events;

namespace Common.Core.Events.DocumentEvents
{
    /// <summary>
    /// The filters of a layer were replaced or changed as a group.
    /// </summary>
    public class FiltersGroupChanged : PubSubEvent<FiltersGroupChangedParameters>
    {
    }
}
