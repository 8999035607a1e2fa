using Prism.Events;

namespace Common.Infrastructure.Events.FiltersCommandEvents
{
    /// <summary>
    /// Asks the filters panel to collapse every filter.
    /// </summary>
    public class CollapseAll : PubSubEvent
    {
    }
}
