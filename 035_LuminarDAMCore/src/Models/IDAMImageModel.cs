using System;
using System.Collections.Generic;
using DBCoreWinWrapper;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.EventArgs;
using Luminar.DAM.Core.Interfaces;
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

        /// <summary>
        /// Width over height; 1 when the size is not known.
        /// </summary>
        double AspectRatio { get; }

        /// <summary>
        /// The size of the image's file, in bytes.
        /// </summary>
        long Size { get; }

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

        /// <summary>
        /// The tutorial the image came with; 0 for the user's own images.
        /// </summary>
        int TutorialId { get; }

        /// <summary>
        /// Whether the image is one of a tutorial's.
        /// </summary>
        bool IsImageTutorial { get; }

        /// <summary>
        /// The resource files of the current state, as it was saved.
        /// </summary>
        List<string> StateResources { get; }

        /// <summary>
        /// Keeps a state of the image among its saved states.
        /// </summary>
        void SaveImageState(IDBImageStateWrapper savingState);

        /// <summary>
        /// When the image was last edited, in seconds since 1970; 0 when never.
        /// </summary>
        long LastEditTimestamp { get; }

        /// <summary>
        /// Whether the image is the RAW or the JPG of a pair of one shot, or of no pair.
        /// </summary>
        RawJpgType RawJpgType { get; }

        /// <summary>
        /// The image's pairing or its virtual copy attributes changed.
        /// </summary>
        event Action RawJpgAndVirtualCopyChanged;

        event Action StartNavigateToImage;

        event Action StartNavigateToGallery;

        event Action VideoDurationChanged;

        void RaiseImageSelected();

        void UpdateRawJpgAndVirtualCopyAttributes();

        bool GetImageWasEdited();

        bool IsVirtualCopy { get; }

        /// <summary>
        /// The number of the virtual copy among those of its original.
        /// </summary>
        int VirtualCopyIndex { get; }

        /// <summary>
        /// Whether the image is a guided tutorial's.
        /// </summary>
        bool IsGuidedTutorial { get; }

        /// <summary>
        /// The pairing that bound the image to its RAW or JPG twin.
        /// </summary>
        IRawJpgPairProcessor RawJpgPairProcessor { get; set; }

        /// <summary>
        /// The history states of the image's edits.
        /// </summary>
        List<IDBImageStateWrapper> States { get; }

        void AddStates(List<IDBImageStateWrapper> imageStates);

        /// <summary>
        /// The history states of the image's edits, in their order.
        /// </summary>
        System.Threading.Tasks.ValueTask<List<IDBImageStateWrapper>> GetImageStatesAsync();

        /// <summary>
        /// Keeps the resource files (brush masks and the like) of the image's current state.
        /// </summary>
        void SetStateResources(List<string> resources);

        void SetCurrentState(ImageStateArgs imageStateArgs);

        /// <summary>
        /// Sets the state and the time of the last edit without telling the image's listeners; the
        /// caller writes the images' states afterwards.
        /// </summary>
        void SetCurrentStateWithoutRaise(ImageStateArgs imageStateArgs, long modificationDate);

        void SetLastEditTimestamp(long timestampUtc);

        void SetRawJpgType(RawJpgType rawJpgType);

        /// <summary>
        /// Marks the image to be deleted from the catalogue, or takes the mark away.
        /// </summary>
        void SetMarkedToDelete(bool value);

        void SetIsLost(bool isLost);

        /// <summary>
        /// The version of the smart search the image was indexed by; 0 when it was not.
        /// </summary>
        int SmartSearchIndexedVersion { get; }

        void SetSmartSearchIndexed(int indexed);

        /// <summary>
        /// The image's file has a new name.
        /// </summary>
        void Rename(string newFileName);

        string CloudId { get; }

        bool GetIsImageExist();

        bool GetIsImageAccessible();

        bool GetIsPathAccessible();

        string GetFileName();

        string GetImagePath();

        /// <summary>
        /// The image's size as it is now, in pixels.
        /// </summary>
        Common.ImageProcessing.Primitives.IntSize GetCurrentImageSize();

        string GetFileExtension();

        DateTime CaptureTime { get; }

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
        /// The program is back in the gallery from a tool on this image: its views show it selected.
        /// </summary>
        void NavigateToGallery();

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
