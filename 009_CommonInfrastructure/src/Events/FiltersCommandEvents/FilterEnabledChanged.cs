using Prism.Events;

namespace Common.Infrastructure.Events.FiltersCommandEvents
{
    /// <summary>
    /// Tells that a tool of the image was switched on or off.
    /// </summary>
    public class FilterEnabledChanged : PubSubEvent
    {
    }
}
