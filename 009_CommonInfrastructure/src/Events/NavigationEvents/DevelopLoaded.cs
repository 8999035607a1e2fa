using Prism.Events;

namespace Common.Infrastructure.Events.NavigationEvents
{
    /// <summary>
    /// Published when the develop panel has been shown and its tabs set up.
    /// </summary>
    public class DevelopLoaded : PubSubEvent
    {
    }
}
