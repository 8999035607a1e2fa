using Prism.Events;

namespace Common.Infrastructure.Events
{
    /// <summary>
    /// Whether hot and cold pixels (clipping) are both shown over the image.
    /// </summary>
    public class ClippingVisibilityChangedEvent : PubSubEvent<bool>
    {
    }
}
