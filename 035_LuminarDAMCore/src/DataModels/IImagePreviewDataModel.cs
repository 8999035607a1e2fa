using Common.Infrastructure.Images;
using Luminar.DAM.Core.Enums;

namespace Luminar.DAM.Core.DataModels
{
    /// <summary>
    /// A preview of one image: its size and the edit state it shows.
    /// </summary>
    public interface IImagePreviewDataModel
    {
        string ImageGuid { get; }

        IPreviewImage Preview { get; }

        PreviewSizeEnum PreviewSize { get; }

        /// <summary>
        /// The hash of the edit state the preview was made from.
        /// </summary>
        string StateHash { get; }

        /// <summary>
        /// The preview replaces the shown one whatever its size.
        /// </summary>
        bool IsForceUpdate { get; }

        /// <summary>
        /// The preview comes from a change of the image's state, not from a request for a size.
        /// </summary>
        bool IsStateImageUpdate { get; }
    }
}
