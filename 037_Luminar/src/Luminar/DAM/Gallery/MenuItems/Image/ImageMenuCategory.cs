namespace Luminar.DAM.Gallery.MenuItems.Image
{
    /// <summary>
    /// The kind of catalogue node an image menu is built for.
    /// </summary>
    public enum ImageMenuCategory
    {
        Collections,
        Folder,
        Recents,
        SmartFilter,
        Calendar
    }
}
