namespace Common.Infrastructure.Enums
{
    /// <summary>
    /// The user collections of the presets panel, the key under which each keeps its sort settings;
    /// the favourites keep a second entry for their view of single presets.
    /// </summary>
    public enum PresetCollectionType
    {
        User,
        Legacy,
        Purchased,
        Collection,
        FavoriteTemplateCollection,
        FavoriteTemplateMemoryCollection
    }
}
