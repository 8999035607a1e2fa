using Prism.Events;

namespace Common.Infrastructure.Events.FiltersCommandEvents
{
    /// <summary>
    /// Tells that a tool of the image was reset or its reset was undone.
    /// </summary>
    public class FilterResetChanged : PubSubEvent
    {
    }
}
