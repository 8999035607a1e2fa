using Prism.Events;

namespace Common.Infrastructure.Events.FiltersCommandEvents
{
    /// <summary>
    /// Asks the filters panel to reset every filter of the current layer.
    /// </summary>
    public class ResetAll : PubSubEvent
    {
    }
}
