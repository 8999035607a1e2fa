using Common.Infrastructure.Events.EventArgs;
using Prism.Events;

namespace Common.Infrastructure.Events.WebEvents
{
    /// <summary>
    /// Asks for the marketplace shop to be shown, at a product or a category when the arguments
    /// name one (null: its start page).
    /// </summary>
    public class ShowMarketplaceShop : PubSubEvent<MarketplaceShopEventArgs>
    {
    }
}
