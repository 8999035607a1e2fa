namespace Common.Web.Enums
{
    /// <summary>
    /// The kind of asset that the account's web pages hand over.
    /// </summary>
    public enum AssetWebType
    {
        LuminarFilter,
        MarketplaceTemplates,
        Overlay,
        skies
    }
}
