using Prism.Events;

namespace Common.Infrastructure.Events.FiltersCommandEvents
{
    /// <summary>
    /// Tells that a value of a tool of the image was changed.
    /// </summary>
    public class FilterValueChanged : PubSubEvent
    {
    }
}
