namespace Common.Web.Enums
{
    /// <summary>
    /// The kind of a purchased asset.
    /// </summary>
    public enum AssetType
    {
        LuminarFilter,
        Overlays
    }
}
