/*
 * Generic receiver for a tile's selection gestures. Each method passes the tile as sender for a
 * plain, multi, range or right-button selection, or for an unselect.
 */
namespace Luminar.DAM.Core.Interfaces.Gallery
{
    public interface IGalleryImageViewModelBehavior<T>
    {
        void ImageSelected(T sender);

        void ImageMultiSelected(T sender);

        void ImageUnselected(T sender);

        void ImageMultiSelectedRange(T sender);

        void ImageMultiSelectedRightButton(T sender);
    }
}
