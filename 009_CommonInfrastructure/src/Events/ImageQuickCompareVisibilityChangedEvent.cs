using Prism.Events;

namespace Common.Infrastructure.Events
{
    /// <summary>
    /// Tells that quick compare (the original shown while held) was turned on or off.
    /// </summary>
    public class ImageQuickCompareVisibilityChangedEvent : PubSubEvent<bool>
    {
    }
}
