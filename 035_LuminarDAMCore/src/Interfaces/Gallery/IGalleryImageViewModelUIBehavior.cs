/*
 * A single notice that the aspect ratio shown in the UI has changed.
 */
namespace Luminar.DAM.Core.Interfaces.Gallery
{
    public interface IGalleryImageViewModelUIBehavior
    {
        void UIAspectRatioChanged();
    }
}
