using Common.Infrastructure.Interfaces;
using Prism.Events;

namespace Common.Infrastructure.Events.PopupEvents
{
    /// <summary>
    /// Asks the blurred popup to show the given control; null tells that the popup closed.
    /// </summary>
    public class PopupEnableChangedEvent : PubSubEvent<IEffectPopupControl>
    {
    }
}
