/*
 * One callback telling a UI listener that an aspect ratio changed.
 */
namespace Luminar.DAM.Gallery.Interfaces
{
    public interface IGalleryImageViewModelUIBehavior
    {
        void UIAspectRatioChanged();
    }

}
