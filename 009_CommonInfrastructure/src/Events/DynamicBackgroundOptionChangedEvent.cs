using Prism.Events;

namespace Common.Infrastructure.Events
{
    /// <summary>
    /// Tells whether the window's background now follows the image shown.
    /// </summary>
    public class DynamicBackgroundOptionChangedEvent : PubSubEvent<bool>
    {
    }
}
