using Prism.Events;

namespace Common.Infrastructure.Events.ZoomEvents
{
    /// <summary>
    /// Whether the image can be zoomed out further.
    /// </summary>
    public class IsCanReduceScaleChangedEvent : PubSubEvent<bool>
    {
    }
}
