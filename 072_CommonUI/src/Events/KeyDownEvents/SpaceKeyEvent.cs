using Prism.Events;

namespace Common.UI.Events.KeyDownEvents
{
    /// <summary>
    /// The space bar was pressed (true) or released (false).
    /// </summary>
    public class SpaceKeyEvent : PubSubEvent<bool>
    {
    }
}
