/*
 * Holds one rendered preview for the image with the given ID: the picture, its size class, the
 * hash of the edit state it was made from, and two flags set by whoever builds it. All values are
 * fixed in the constructor.
 */
using Common.Infrastructure.Images;
using Luminar.DAM.Core.Enums;

namespace Luminar.DAM.Core.DataModels
{
    /// <summary>
    /// A preview of one image: its size and the edit state it shows.
    /// </summary>
    public class ImagePreviewDataModel : IImagePreviewDataModel
    {
        public string ImageGuid { get; }

        public IPreviewImage Preview { get; }

        public PreviewSizeEnum PreviewSize { get; }

        public string StateHash { get; }

        public bool IsForceUpdate { get; }

        public bool IsStateImageUpdate { get; }

        /// <summary>
        /// isStateImageUpdate defaults to false, so callers that leave it out build an ordinary
        /// preview.
        /// </summary>
        public ImagePreviewDataModel(string imageGuid, IPreviewImage preview, PreviewSizeEnum previewSize, string stateHash, bool isForceUpdate, bool isStateImageUpdate = false)
        {
            ImageGuid = imageGuid;
            Preview = preview;
            PreviewSize = previewSize;
            StateHash = stateHash;
            IsForceUpdate = isForceUpdate;
            IsStateImageUpdate = isStateImageUpdate;
        }
    }
}
