using Prism.Events;

namespace Common.Infrastructure.Events.FiltersCommandEvents
{
    /// <summary>
    /// Tells that a tool's panel has finished collapsing.
    /// </summary>
    public class FilterCollapsed : PubSubEvent
    {
    }
}
