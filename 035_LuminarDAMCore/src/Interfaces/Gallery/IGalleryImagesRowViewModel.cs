/*
 * One row of gallery tiles with its height and vertical offset. The three lookups map a horizontal
 * offset to the tile at that offset, the first tile after it or the last tile before it.
 */
using System.Collections.ObjectModel;

namespace Luminar.DAM.Core.Interfaces.Gallery
{
    public interface IGalleryImagesRowViewModel
    {
        double Height { get; }
        ObservableCollection<IGalleryImageViewModel> Images { get; }
        double VerticalOffset { get; }

        void BroughtIntoView(bool isForceUpdate = false);

        void BroughtOutOfView();

        IGalleryImageViewModel GetFirstImageAfterOffset(double horizontalOffset);

        IGalleryImageViewModel GetImageAtOffset(double horizontalOffset);

        IGalleryImageViewModel GetLastImageBeforeOffset(double horizontalOffset);
    }
}
