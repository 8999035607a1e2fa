using Prism.Events;

namespace Common.Infrastructure.Events.UIEvents
{
    /// <summary>
    /// Asks for a check whether a newer version of the program is out.
    /// </summary>
    public class CheckForUpdates : PubSubEvent
    {
    }
}
