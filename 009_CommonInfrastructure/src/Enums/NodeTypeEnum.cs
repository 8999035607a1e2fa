namespace Common.Infrastructure.Enums
{
    /// <summary>
    /// The kinds of node in the catalogue tree.
    /// </summary>
    public enum NodeTypeEnum
    {
        FolderNode,
        Collection,
        SmartFilter,
        PresetFilter,
        Calendar,
        OnThisDay,
        RecentAdded,
        RecentEdited,
        SingleEdit,
        LostEdits,
        Search,
        Page,
        MarketplaceSection
    }
}
