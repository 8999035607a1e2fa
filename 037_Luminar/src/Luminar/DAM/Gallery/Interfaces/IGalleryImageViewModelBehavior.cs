/*
 * Selection callbacks for single, multi, range, right-button and unselect, each getting the sender
 * as T.
 */
namespace Luminar.DAM.Gallery.Interfaces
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
