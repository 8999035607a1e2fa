using Prism.Events;

namespace Common.Infrastructure.Events.UIEvents
{
    /// <summary>
    /// Tells that the histogram was shown (true) or hidden (false).
    /// </summary>
    public class HistogramVisibilityChangedEvent : PubSubEvent<bool>
    {
    }
}
