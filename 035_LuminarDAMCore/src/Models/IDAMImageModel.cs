using System;
using DBCoreWinWrapper;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Infrastructure.Enums;

namespace Luminar.DAM.Core.Models
{
    /// <summary>
    /// An image of the catalogue: its database record, current state and file.
    /// </summary>
    public interface IDAMImageModel
    {
        IDBImageWrapper DBImage { get; }

        string Guid { get; }

        long Id { get; }

        int Width { get; }

        int Height { get; }

        bool IsRaw { get; }

        bool IsVideo { get; }

        TimeSpan VideoDuration { get; set; }

        /// <summary>
        /// The state the image shows now.
        /// </summary>
        IDBImageStateWrapper CurrentState { get; }

        bool IsOriginalState { get; }

        ImageAttributesModel ImageAttributesModel { get; }

        long PathId { get; }

        ImageColorType ColorType { get; }

        ImageFlagType ImageFlag { get; }

        int Rating { get; }

        bool IsRemoved { get; }

        bool IsTrashed { get; }

        /// <summary>
        /// The file is not where the catalogue has it.
        /// </summary>
        bool IsLost { get; }

        bool IsCloudImage { get; }

        string CloudId { get; }

        bool GetIsImageExist();

        bool GetIsImageAccessible();

        bool GetIsPathAccessible();

        string GetFileName();

        string GetImagePath();

        /// <summary>
        /// Where the image's file is: its folder and name.
        /// </summary>
        ImagePathModel GetPath();

        /// <summary>
        /// The view model the image tells of its changes.
        /// </summary>
        void SetBehavior(IDAMImageModelBehavior behavior);

        /// <summary>
        /// Tells the image's views that it is no longer selected.
        /// </summary>
        void RaiseImageUnselected();

        /// <summary>
        /// Takes a preview made for the image.
        /// </summary>
        void SetImagePreview(IImagePreviewDataModel args);

        void SetRating(int rating);

        void SetColorType(ImageColorType imageColorType);

        void SetImageFlag(ImageFlagType imageFlag);

        void SetTrashed(bool isTrashed);
    }
}
