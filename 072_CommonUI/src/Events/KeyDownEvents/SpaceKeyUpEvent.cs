using Prism.Events;

namespace Common.UI.Events.KeyDownEvents
{
    /// <summary>
    /// The space bar was released.
    /// </summary>
    public class SpaceKeyUpEvent : PubSubEvent
    {
    }
}
