using Prism.Events;

namespace Common.Infrastructure.Events.FiltersCommandEvents
{
    /// <summary>
    /// Asks the filters panel to expand every filter.
    /// </summary>
    public class ExpandAll : PubSubEvent
    {
    }
}
