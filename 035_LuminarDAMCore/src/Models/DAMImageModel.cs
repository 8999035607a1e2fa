/*
 * Wraps one catalogue image record and exposes its size, file, states and user attributes. Most
 * values are read straight from the record, so they follow any change made to it. Setting the
 * rating, colour, flag or trash writes the attributes to the catalogue, then tells the one
 * attached behavior and the shared events group. Other setters change only the record in memory.
 * The behavior is set after construction and may be absent, so every call to it is guarded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common.Core.Interfaces;
using Common.Infrastructure.Interfaces;
using DBCoreWinWrapper;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.EventArgs;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Infrastructure.Enums;
using Luminar.DAM.Infrastructure.Interfaces;

namespace Luminar.DAM.Core.Models
{
    /// <summary>
    /// An image of the catalogue: its record, its file in its folder, and its user attributes
    /// (rating, flag, colour label, trash), which are written to the catalogue as they are set.
    /// </summary>
    public class DAMImageModel : IDAMImageModel
    {
        private readonly IExifLoader _exifLoader;
        private readonly IDBManager _dbManager;
        private readonly IOperationManager _operationManager;
        private readonly IImageModelToDocumentBridge _historyDataBridge;
        private readonly IDAMPathsProvider _pathsProvider;
        private readonly ImageModelEventsGroup _events;
        private readonly ImagePathModel _path;
        /// <summary>
        /// At most one behavior listens; SetBehavior replaces it, and it may stay null.
        /// </summary>
        private IDAMImageModelBehavior _behavior;

        public DAMImageModel(IExifLoader exifLoader, IDBImageWrapper dbImage, IDBManager dbManager, IOperationManager operationManager,
            IImageModelToDocumentBridge historyDataBridge, FolderPathModel folderPathModel, IDAMPathsProvider pathsProvider, ImageModelEventsGroup events)
        {
            _exifLoader = exifLoader;
            DBImage = dbImage;
            _dbManager = dbManager;
            _operationManager = operationManager;
            _historyDataBridge = historyDataBridge;
            _pathsProvider = pathsProvider;
            _events = events;
            // The path model combines the folder with the record's file name; the file name, the
            // image path and accessibility all come from it.
            _path = new ImagePathModel(folderPathModel, dbImage);
            // The attributes model reads the record's Exiv data, and CaptureTime is taken from it.
            ImageAttributesModel = new ImageAttributesModel(dbImage.ExivAttributes, _path);
        }

        public IDBImageWrapper DBImage { get; }

        public string Guid => DBImage.Guid;

        public long Id => DBImage.Id;

        public long PathId => DBImage.PathId;

        public int Width => DBImage.Width;

        public int Height => DBImage.Height;

        public long Size => DBImage.FileSize;

        /// <summary>
        /// With no Exiv data on the record, the image counts as not RAW.
        /// </summary>
        public bool IsRaw => DBImage.ExivAttributes?.IsRaw ?? false;

        /// <summary>
        /// A video is known by its file's extension, or by the duration read from its file.
        /// </summary>
        public bool IsVideo => VideoDuration > TimeSpan.Zero || Common.Files.Helpers.VideoFileTypes.CheckFileName(GetFileName());

        /// <summary>
        /// Example: 6000 by 4000 gives 1.5. If either side is zero or less, the ratio is 1, which
        /// avoids a division by zero.
        /// </summary>
        public double AspectRatio => Width > 0 && Height > 0 ? (double)Width / Height : 1;

        public TimeSpan VideoDuration
        {
            get => _videoDuration;
            // Listeners are told on every set, even when the value is unchanged.
            set { _videoDuration = value; VideoDurationChanged?.Invoke(); }
        }

        private TimeSpan _videoDuration;

        public IDBImageStateWrapper CurrentState { get; private set; }

        /// <summary>
        /// An image with no current state counts as original, so it reads as unedited.
        /// </summary>
        public bool IsOriginalState => CurrentState?.IsOriginal ?? true;

        public ImageAttributesModel ImageAttributesModel { get; }

        public int Rating => DBImage.UserAttributes.Rating;

        /// <summary>
        /// The record keeps colour and flag as integers, and they are cast to their enums here; the
        /// setters below cast them back.
        /// </summary>
        public ImageColorType ColorType => (ImageColorType)DBImage.UserAttributes.Color;

        public ImageFlagType ImageFlag => (ImageFlagType)DBImage.UserAttributes.Marker;

        public bool IsRemoved => DBImage.UserAttributes.MarkedToDelete;

        public bool IsTrashed => DBImage.UserAttributes.Trash;

        public bool IsLost => DBImage.UserAttributes.IsLost;

        public bool IsCloudImage => !string.IsNullOrEmpty(CloudId);

        public string CloudId => DBImage.CloudId;

        public int TutorialId => DBImage.UserAttributes.TutorialId;

        public bool IsImageTutorial => TutorialId != 0;

        public long LastEditTimestamp => DBImage.UserAttributes.EditDate;

        public RawJpgType RawJpgType { get; private set; }

        public IRawJpgPairProcessor RawJpgPairProcessor { get; set; }

        public List<IDBImageStateWrapper> States { get; } = new List<IDBImageStateWrapper>();

        public void AddStates(List<IDBImageStateWrapper> imageStates)
        {
            States.AddRange(imageStates);
        }

        /// <summary>
        /// Returns the live States list rather than a copy, so callers see and share later
        /// additions.
        /// </summary>
        public System.Threading.Tasks.ValueTask<List<IDBImageStateWrapper>> GetImageStatesAsync() => new(States);

        /// <summary>
        /// The resource files of the current state, as it was saved.
        /// </summary>
        public List<string> StateResources { get; private set; } = new List<string>();

        /// <summary>
        /// A null list becomes an empty one, so StateResources is never null.
        /// </summary>
        public void SetStateResources(List<string> resources) => StateResources = resources ?? new List<string>();

        /// <summary>
        /// The state joins the image's saved states, which are written with the current one.
        /// </summary>
        public void SaveImageState(IDBImageStateWrapper savingState)
        {
            // Null states and states already saved are ignored, so each state is written once.
            if (savingState == null || States.Contains(savingState))
            {
                return;
            }

            States.Add(savingState);
            // The whole list is written with the index of the current state. That index is -1 when
            // the current state is not in the list.
            _dbManager.SetImageStatesAsync(this, States, States.IndexOf(CurrentState));
        }

        public void SetCurrentState(ImageStateArgs imageStateArgs)
        {
            CurrentState = imageStateArgs.State;
            // Only the behavior is told; nothing is written to the catalogue.
            _behavior?.UserAttributesUpdated();
        }

        public void SetCurrentStateWithoutRaise(ImageStateArgs imageStateArgs, long modificationDate)
        {
            CurrentState = imageStateArgs.State;
            // Takes the edit time instead of notifying the behavior.
            SetLastEditTimestamp(modificationDate);
        }

        public void SetLastEditTimestamp(long timestampUtc)
        {
            // Only the record in memory changes here.
            DBImage.UserAttributes.EditDate = timestampUtc;
        }

        public void SetRawJpgType(RawJpgType rawJpgType)
        {
            RawJpgType = rawJpgType;
            // Listeners hear of the new type on every call.
            RawJpgAndVirtualCopyChanged?.Invoke();
        }

        public event Action RawJpgAndVirtualCopyChanged;

        public event Action StartNavigateToImage;

        public event Action StartNavigateToGallery;

        public event Action VideoDurationChanged;

        public bool IsVirtualCopy => DBImage.UserAttributes.IsVirtualCopy;

        public int VirtualCopyIndex => DBImage.UserAttributes.VirtualCopyIndex;

        public bool IsGuidedTutorial => false;

        public void SetMarkedToDelete(bool value)
        {
            DBImage.UserAttributes.MarkedToDelete = value;
            // Written to the catalogue at once, but neither the behavior nor the events group is
            // told.
            _dbManager.UpdateImagesAttributes(new[] { DBImage.UserAttributes });
        }

        public int SmartSearchIndexedVersion => DBImage.UserAttributes.SmartSearchIndexed;

        public void SetSmartSearchIndexed(int indexed)
        {
            // Like SetIsLost and Rename, this changes only the record in memory; nothing here
            // writes it to the catalogue.
            DBImage.UserAttributes.SmartSearchIndexed = indexed;
        }

        public void SetIsLost(bool isLost)
        {
            DBImage.UserAttributes.IsLost = isLost;
        }

        public void Rename(string newFileName)
        {
            DBImage.FileName = newFileName;
        }

        public bool GetIsImageExist() => File.Exists(GetImagePath());

        public bool GetIsPathAccessible() => _path.IsAccessible;

        /// <summary>
        /// The path is checked first, and the file's existence is looked up only when the path is
        /// accessible.
        /// </summary>
        public bool GetIsImageAccessible() => GetIsPathAccessible() && GetIsImageExist();

        public string GetFileName() => _path.FileName;

        public string GetImagePath() => _path.PathToFile;

        public Common.ImageProcessing.Primitives.IntSize GetCurrentImageSize() => new Common.ImageProcessing.Primitives.IntSize(Width, Height);

        public string GetFileExtension() => Path.GetExtension(GetImagePath());

        public DateTime CaptureTime => ImageAttributesModel.GetImageDateTime();

        public ImagePathModel GetPath() => _path;

        public void SetBehavior(IDAMImageModelBehavior behavior)
        {
            _behavior = behavior;
        }

        public void RaiseImageUnselected()
        {
            _behavior?.ImageUnselected();
        }

        public void NavigateToGallery()
        {
            // The behavior hears of the selection before the navigation event is raised.
            _behavior?.ImageSelected();
            StartNavigateToGallery?.Invoke();
        }

        public void RaiseImageSelected()
        {
            _behavior?.ImageSelected();
        }

        public void UpdateRawJpgAndVirtualCopyAttributes()
        {
            _behavior?.UpdateRawJpgAndVirtualCopyAttributes();
        }

        /// <summary>
        /// An image whose current state is not its original one has edits.
        /// </summary>
        public bool GetImageWasEdited() => !IsOriginalState;

        public void SetImagePreview(IImagePreviewDataModel args)
        {
            _behavior?.PreviewUpdated(args);
        }

        public void SetRating(int rating)
        {
            DBImage.UserAttributes.Rating = rating;
            // The attributes are saved before the behavior hears of the rating, so a listener that
            // reads Rating back sees the new value.
            SaveUserAttributes();
            _behavior?.RatingUpdated(rating);
        }

        public void SetColorType(ImageColorType imageColorType)
        {
            DBImage.UserAttributes.Color = (int)imageColorType;
            SaveUserAttributes();
            _behavior?.ColorUpdated(imageColorType);
        }

        public void SetImageFlag(ImageFlagType imageFlag)
        {
            DBImage.UserAttributes.Marker = (int)imageFlag;
            SaveUserAttributes();
            _behavior?.FlagUpdated(imageFlag);
            // The flag is pushed after the images-changed notice that SaveUserAttributes raised.
            _events?.FlagUpdated.Push(imageFlag);
        }

        /// <summary>
        /// The trash keeps when the image went into it.
        /// </summary>
        public void SetTrashed(bool isTrashed)
        {
            DBImage.UserAttributes.Trash = isTrashed;
            // The date is in Unix seconds, UTC. A restored image gets 0, which puts it first when
            // sorting by deletion date in ascending order.
            DBImage.UserAttributes.TrashedDate = isTrashed ? DateTimeOffset.UtcNow.ToUnixTimeSeconds() : 0;
            SaveUserAttributes();
        }

        /// <summary>
        /// Writes the attributes to the catalogue and tells the program's parts that the image
        /// changed.
        /// </summary>
        private void SaveUserAttributes()
        {
            // The steps run in this order: the catalogue write, then the behavior, then the shared
            // events group, which receives this image as a one-item array.
            _dbManager.UpdateImagesAttributes(new[] { DBImage.UserAttributes });
            _behavior?.UserAttributesUpdated();
            _events?.ImagesChanged.Push(new[] { (IDAMImageModel)this });
        }
    }
}
