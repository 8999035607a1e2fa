using Prism.Events;

namespace Common.Infrastructure.Events.ZoomEvents
{
    /// <summary>
    /// Whether the image can be zoomed in further.
    /// </summary>
    public class IsCanIncreaseScaleChangedEvent : PubSubEvent<bool>
    {
    }
}
