namespace Common.Web.DataModels
{
    /// <summary>
    /// An asset the account bought on the marketplace, and whether it is installed here.
    /// </summary>
    public class MarketplaceAssetInfo
    {
        public string Id { get; set; }

        public bool Installed { get; set; }
    }
}
