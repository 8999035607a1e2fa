namespace Luminar.DAM.Core.Enums
{
    /// <summary>
    /// The catalogue's built-in smart filters, the catalogue store's list, and a filter of no
    /// built-in kind (Unknown).
    /// </summary>
    public enum DefaultSmartFiltersEnum
    {
        Root,
        AllPhotos,
        Trash,
        Picked,
        Rejected,
        RecentAdded,
        RecentEdits,
        Rated,
        Unflagged,
        OpenedImages,
        OnThisDay,
        LostEdits,
        Search,
        Tutorial,
        LuminarMobile,
        SingleImagesEdits,
        RecentSearch,
        All_Image_Masters,
        All_Generated_Images,
        Unknown = -1
    }
}
