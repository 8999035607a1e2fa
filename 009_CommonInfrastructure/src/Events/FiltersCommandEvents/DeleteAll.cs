using Prism.Events;

namespace Common.Infrastructure.Events.FiltersCommandEvents
{
    /// <summary>
    /// Asks the filters panel to delete every filter of the current layer.
    /// </summary>
    public class DeleteAll : PubSubEvent
    {
    }
}
