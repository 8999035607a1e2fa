namespace Luminar.DAM.Gallery.Enums
{
    /// <summary>
    /// Describes how a gallery redraw applies changed items.
    /// </summary>
    internal enum GalleryRenderType
    {
        Replace,
        Add,
        AddToEnd,
        Remove
    }
}
