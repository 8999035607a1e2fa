using Prism.Events;

namespace Common.Infrastructure.Events.WebEvents
{
    /// <summary>
    /// Asks for the extensions shop to be shown at the given link.
    /// </summary>
    public class ShowExtensionsShopWithLink : PubSubEvent<string>
    {
    }
}
