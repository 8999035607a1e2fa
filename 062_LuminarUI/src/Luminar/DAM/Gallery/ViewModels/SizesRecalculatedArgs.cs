using System.Collections.Generic;
using Luminar.DAM.Core.Enums;
using Luminar.UI.ViewModels.BottomPanel;

namespace Luminar.DAM.Gallery.ViewModels
{
    /// <summary>
    /// One layout of the gallery: its images in order, laid out in rows, and the change to the
    /// image collection that asked for it.
    /// </summary>
    public class SizesRecalculatedArgs
    {
        public List<GalleryImageViewModel> SortedImages { get; }

        public List<GalleryImagesRowViewModel> Rows { get; }

        public ImagesUpdateModeEnum UpdateMode { get; }

        public List<(GalleryImageViewModel model, int index)> AddImages { get; }

        public List<(GalleryImageViewModel model, int index)> DeleteImages { get; }

        public SizesRecalculatedArgs(List<GalleryImageViewModel> sortedImages, List<GalleryImagesRowViewModel> rows,
                                     ImagesUpdateModeEnum updateMode,
                                     List<(GalleryImageViewModel model, int index)> addImages,
                                     List<(GalleryImageViewModel model, int index)> deleteImages)
        {
            SortedImages = sortedImages;
            Rows = rows;
            UpdateMode = updateMode;
            AddImages = addImages ?? new List<(GalleryImageViewModel model, int index)>();
            DeleteImages = deleteImages ?? new List<(GalleryImageViewModel model, int index)>();
        }
    }
}
