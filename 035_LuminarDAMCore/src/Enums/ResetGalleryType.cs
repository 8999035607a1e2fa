/*
 * Tells a gallery reset what to do: nothing, append, or a full reset that either scrolls to the
 * selection or keeps the offset.
 */
namespace Luminar.DAM.Core.Enums
{
    public enum ResetGalleryType
    {
        None,
        Append,
        FullScrollToSelected,
        FullPreserveOffset
    }
}
