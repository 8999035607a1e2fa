using Prism.Events;

namespace Common.UI.Events.SystemEvents
{
    /// <summary>
    /// The colour profile of the monitor showing the program changed.
    /// </summary>
    public class MonitorColorProfileChanged : PubSubEvent<MonitorColorProfileChangedEventArgs>
    {
    }
}
