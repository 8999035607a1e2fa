using Luminar.DAM.Core.Models;

namespace Luminar.DAM.Core.Helpers
{
    /// <summary>
    /// Whether an image's metadata is still to be read from its file: the short form (size and
    /// the main shooting data) or the full one.
    /// </summary>
    public static class ImageExivHelper
    {
        public static bool GetShortMetadataIsInvalid(IDAMImageModel imageModel)
        {
            return imageModel.DBImage.ExivAttributes == null || imageModel.Width == 0 || imageModel.Height == 0;
        }

        public static bool GetFullMetadataIsInvalid(IDAMImageModel imageModel)
        {
            return GetShortMetadataIsInvalid(imageModel) || !imageModel.ImageAttributesModel.IsFullFilled;
        }
    }
}
