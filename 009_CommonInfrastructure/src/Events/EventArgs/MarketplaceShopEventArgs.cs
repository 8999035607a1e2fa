namespace Common.Infrastructure.Events.EventArgs
{
    /// <summary>
    /// The product (its id) or the category of the marketplace shop to show; either may be null.
    /// </summary>
    public class MarketplaceShopEventArgs
    {
        public MarketplaceShopEventArgs(string guid = null, string category = null)
        {
            Guid = guid;
            Category = category;
        }

        public string Guid { get; }

        public string Category { get; }
    }
}
