using Prism.Events;

namespace Common.Infrastructure.Events.WebEvents
{
    /// <summary>
    /// Asks for the offer of more cloud storage to be shown.
    /// </summary>
    public class ShowUpgradeStorage : PubSubEvent
    {
    }
}
