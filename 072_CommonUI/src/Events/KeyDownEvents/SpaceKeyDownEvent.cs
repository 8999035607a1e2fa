using Prism.Events;

namespace Common.UI.Events.KeyDownEvents
{
    /// <summary>
    /// The space bar was pressed.
    /// </summary>
    public class SpaceKeyDownEvent : PubSubEvent
    {
    }
}
