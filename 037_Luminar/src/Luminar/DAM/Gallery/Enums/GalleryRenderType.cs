/*
 * Names four gallery render operations, numbered 0 to 3 in order.
 */
namespace Luminar.DAM.Gallery.Enums
{
    public enum GalleryRenderType
    {
        Replace,
        Add,
        AddToEnd,
        Remove
    }
}
