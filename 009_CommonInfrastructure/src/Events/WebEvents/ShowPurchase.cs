using Prism.Events;

namespace Common.Infrastructure.Events.WebEvents
{
    /// <summary>
    /// Asks for the purchase page to be shown.
    /// </summary>
    public class ShowPurchase : PubSubEvent
    {
    }
}
