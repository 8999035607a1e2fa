using Prism.Events;

namespace Common.Infrastructure.Events.WebEvents
{
    /// <summary>
    /// Shows the extensions shop ready to buy the locked extensions; true opens it on the membership.
    /// </summary>
    public class ShowExtensionsShopWithCheckout : PubSubEvent<bool>
    {
    }
}
