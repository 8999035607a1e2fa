using Prism.Events;

namespace Common.Infrastructure.Events.PopupEvents
{
    /// <summary>
    /// Tells that an action in the open popup was chosen, so the popup closes.
    /// </summary>
    public class PopupActionSelectedEvent : PubSubEvent<bool>
    {
    }
}
