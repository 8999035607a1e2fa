/*
 * Represents a guided-tutorial image as an IDAMImageModel built only from a file path, pixel size,
 * EXIF attributes and a tutorial title, with no catalog database record behind it. The constructor
 * wraps the size and attributes in a new DBImageWrapper, and Guid, Width, Height and IsRaw are
 * read from it. Path queries answer from the stored path. Nearly every setter, state, selection
 * and navigation member has an empty body or returns a fixed value such as false, null, 0 or a
 * completed Task. Of its many events, only RawJpgAndVirtualCopyChanged is raised, and only by
 * SetRawJpgType.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Core.Tasks.OperationItems;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Common.Collections.Interfaces;
using Common.Infrastructure.Logics.Loggers;
using DBCoreWinWrapper;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.EventArgs;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Infrastructure.Enums;

namespace Luminar.DAM.Core.GuidedTutorial
{
    public class GuidedTutorialImageModel : IDAMImageModel, IDoubleKey<string, string>, IStatefullObject<DBImageStateDTO>, IStatefullObject
    {
        public event Action ImageSelected;

        public event Action ImageMultiSelected;

        public event Action ImageUnselected;

        public event Action<IImagePreviewDataModel> PreviewUpdated;

        public event Action ImageStateChanged;

        public event Action RawJpgAndVirtualCopyChanged;

        public event Action VideoDurationChanged;

        /// <inheritdoc />
        public event Action ImageRenamed;

        /// <inheritdoc />
        public event Action<IDAMImageModel> ImageRemoved;

        /// <inheritdoc />
        public event Action<long> LastEditTimestampUpdated;

        /// <inheritdoc />
        public event Action AspectRatioChanged;
                public event Action<int> RatingUpdated;
        public event Action<ImageColorType> ColorUpdated;

        public event Action<ImageFlagType> FlagUpdated;

        public event Action<bool> AccessibilityChanged;


        public event Action StartNavigateToImage;


        public event Action StartNavigateToGallery;

        /// <summary>
        /// Holds the full path exactly as passed to the constructor, not just the name, and
        /// GetImagePath returns it unchanged.
        /// </summary>
        private readonly string _fileName;
        /// <summary>
        /// Keeps the leading dot and the case, e.g. photo.JPG gives .JPG; a path with no extension
        /// gives an empty string.
        /// </summary>
        private readonly string _extension;

        public IDBImageWrapper DBImage { get; }

        /// <summary>
        /// Falls back to false when ExivAttributes is null, because the null-conditional chain ends
        /// in ?? false.
        /// </summary>
        public bool IsRaw => DBImage?.ExivAttributes?.IsRaw ?? false;

        public long SearchIndex { get; set; }

        /// <summary>
        /// Each instance gets a new random GUID in the constructor, so two models built for the
        /// same file have different Guid values.
        /// </summary>
        public string Guid => DBImage?.Guid ?? string.Empty;

        public int Height => DBImage?.Height ?? 0;

        public int Width => DBImage?.Width ?? 0;

        /// <summary>
        /// Get-only properties that the constructor does not set keep their type defaults: 0,
        /// false, null or default(DateTimeOffset).
        /// </summary>
        public int ImportIndex { get; }

        public string FileSystemId { get; }

        public long Id { get; }

        public long PathId { get; }

        public long LoaderId { get; set; }

        public bool IsRemoved { get; }

        public DateTimeOffset ImportDate { get; }

        public ImageAttributesModel ImageAttributesModel { get; }

        public IImageModelToDocumentBridge ImageDocumentBridge { get; }

        public double AspectRatio { get; set; }

        /// <summary>
        /// Starts null; AddStates does not fill it, so it holds only what a caller assigns
        /// directly.
        /// </summary>
        public List<IDBImageStateWrapper> States { get; set; }

        public IDBImageStateWrapper CurrentState { get; }

        public bool IsOpened { get; }

        public bool IsTrashed { get; }

        public bool IsSearched { get; }

        public bool IsOriginalState { get; }

        public string DocumentImageFileName { get; }


        /// <inheritdoc />
        public ImageFlagType ImageFlag { get; }

        /// <inheritdoc />
        public ImageColorType ColorType { get; }

        /// <inheritdoc />
        public RawJpgType RawJpgType { get; private set; }

        /// <inheritdoc />
        public IRawJpgPairProcessor RawJpgPairProcessor { get; set; }

        /// <inheritdoc />
        public DateTime CaptureTime { get; }

        /// <inheritdoc />
        public int Rating { get; }


        /// <inheritdoc />
        public long LastEditTimestamp { get; }

        /// <inheritdoc />
        public long TrashedDate { get; }


        /// <inheritdoc />
        public int Marker { get; }


        public long Size { get; }

        public bool IsLost { get; }


        public bool IsVideo { get; }


        /// <inheritdoc />
        public TimeSpan VideoDuration { get; set; }


        /// <inheritdoc />
        public bool IsCloudImage { get; }


        /// <inheritdoc />
        public string CloudId { get; }


        /// <inheritdoc />
        public string TutorialTitle { get; }

        /// <summary>
        /// Any exception from Path.GetExtension propagates out of the constructor, because it runs
        /// outside a try block; the ImageAttributesModel gets null as its second argument.
        /// </summary>
        public GuidedTutorialImageModel(string filePath, int width, int height,
            DBExivImgAttribWrapper exivAttributes, string tutorialTitle)
        {
            _fileName = filePath;
            _extension = Path.GetExtension(filePath);
            TutorialTitle = tutorialTitle;
            ImageAttributesModel = new ImageAttributesModel(exivAttributes, null);
            // DBImage has no setter, so this wrapper is the only source of Guid, Width, Height and
            // IsRaw for the life of the model.
            DBImage = new DBImageWrapper
            {
                Guid = System.Guid.NewGuid().ToString(),
                Width = width,
                Height = height,
                ExivAttributes = exivAttributes
            };
        }

        /// <summary>
        /// Checks the disk on every call; File.Exists returns false rather than throwing for a
        /// null, empty or unreadable path.
        /// </summary>
        public bool GetIsImageExist()
        {
            return File.Exists(_fileName);
        }

        /// <summary>
        /// Never assigned, so it stays (null, null).
        /// </summary>
        public (string, string) Key { get; }

        /// <summary>
        /// Always returns true, and fileName receives the whole stored path: C:\T\a.jpg yields
        /// fileName C:\T\a.jpg and extension .jpg, unlike GetFileName, which strips directories.
        /// </summary>
        public bool GetFileNameAndExtension(out string fileName, out string extension)
        {
            fileName = _fileName;
            extension = _extension;
            return true;
        }

        public bool GetImageWasEdited()
        {
            return false;
        }

        /// <summary>
        /// Strips the directory part, e.g. C:\T\a.jpg gives a.jpg; if Path.GetFileName throws, the
        /// error is logged and an empty string is returned.
        /// </summary>
        public string GetFileName()
        {
            var fileName = string.Empty;
            try
            {
                fileName = Path.GetFileName(_fileName);
            }
            catch (Exception ex)
            {
                Log.Error("Error getting file name", ex);
            }

            return fileName;
        }

        /// <summary>
        /// Same pattern as GetFileName, but it also drops the last extension: C:\T\a.b.jpg gives
        /// a.b.
        /// </summary>
        public string GetFileNameWithoutExtension()
        {
            var fileName = string.Empty;
            try
            {
                fileName = Path.GetFileNameWithoutExtension(_fileName);
            }
            catch (Exception ex)
            {
                Log.Error("Error getting file name", ex);
            }

            return fileName;
        }

        public string GetFileExtension()
        {
            return _extension;
        }

        /// <summary>
        /// Reports accessible without touching the disk; GetIsImageExist performs the real check.
        /// </summary>
        public bool GetIsPathAccessible()
        {
            return true;
        }

        public ImagePathModel GetPath()
        {
            return null;
        }

        public string GetImagePath()
        {
            return _fileName;
        }

        /// <summary>
        /// This method and the setters, selection raisers and UI actions that follow have empty
        /// bodies, so calling them on a tutorial image changes nothing and raises no events.
        /// </summary>
        public void SetImagePreview(IImagePreviewDataModel args)
        {
        }

        public void RenameInUI()
        {
        }

        public void Rename(string newFileName)
        {
        }

        public void SetMarkedToDelete(bool isRemoved)
        {
        }

        public void RaiseImageSelected()
        {
        }

        public void RaiseImageMultiSelected()
        {
        }

        public void RaiseImageUnselected()
        {
        }

        public void ShowInExplorer()
        {
        }

        public void AddStates(List<IDBImageStateWrapper> imageStates)
        {
        }

        /// <summary>
        /// Completes at once and stores nothing; CanAddState returns false, so callers that check
        /// it first will skip this call.
        /// </summary>
        public Task AddStateAsync(ImageStateArgs imageStateArgs)
        {
            return Task.CompletedTask;
        }

        public bool CanAddState(ImageStateArgs imageStateArgs)
        {
            return false;
        }

        public Task SetCurrentStateAsync(ImageStateArgs imageStateArgs)
        {
            return Task.CompletedTask;
        }

        public void SetCurrentState(ImageStateArgs imageStateArgs)
        {
        }

        /// <summary>
        /// Both SetState overloads return null instead of a memento, so callers expecting a
        /// previous state receive nothing.
        /// </summary>
        public Common.Core.Interfaces.IMemento<DBImageStateDTO> SetState(Common.Core.Interfaces.IMemento<DBImageStateDTO> state)
        {
            return null;
        }
        public Common.Core.Interfaces.IMemento SetState(Common.Core.Interfaces.IMemento state)
        {
            return null;
        }

        public void SetRating(int rating)
        {
        }

        public void SetTrashed(bool isTrashed)
        {
        }

        public void SetTrashedDate(long trashedDateTimeStamp)
        {
        }

        public void SetIsLost(bool isLost)
        {
        }

        public void SetIsSearched(bool isSearched)
        {
        }

        public void SetColorType(ImageColorType imageColorType)
        {
        }

        public void SetImageFlag(ImageFlagType imageFlag)
        {
        }
        /// <summary>
        /// Nothing is copied; copiedFilePath is set to null so callers can see that no file was
        /// produced.
        /// </summary>
        public void Copy(string destinationDirectory, out string copiedFilePath)
        {
            copiedFilePath = null;
        }

        public void SetOpened(bool opened, bool raiseImageChanged = true)
        {
        }

        public void SetImageOriginalPath(string imageOriginalPath)
        {
        }

        /// <summary>
        /// No paired RAW/JPG image is linked, so both overloads return false with a null out value.
        /// </summary>
        public bool TryGetBoundImage(out IDAMImageModel boundImageModel)
        {
            boundImageModel = null;
            return false;
        }

        public bool TryGetBoundImage(RawJpgType neededBoundType, out IDAMImageModel boundImageModel)
        {
            boundImageModel = null;
            return false;
        }

        public void UpdateAccessibility(bool isAccessible)
        {
        }

        public void RefreshKey()
        {
        }

        /// <summary>
        /// The only member that changes state: it stores the type and raises
        /// RawJpgAndVirtualCopyChanged even when the value is unchanged.
        /// </summary>
        public void SetRawJpgType(RawJpgType rawJpgType)
        {
            RawJpgType = rawJpgType;
            RawJpgAndVirtualCopyChanged?.Invoke();
        }


        /// <summary>
        /// Never assigned here, so it reads null.
        /// </summary>
        public ConcurrentDictionary<Enums.PreviewSizeEnum, LinkedListNode<PriorityQueueItem<Action>>>
            PreviewLoadOperationTokens { get; }

        public LinkedListNode<PriorityQueueItem<Action>> DefaultLoadOperationToken { get; set; }


        /// <inheritdoc />
        public int TutorialId => 0;

        /// <inheritdoc />
        public List<string> StateResources => new();

        /// <inheritdoc />
        public bool IsImageTutorial => false;

        /// <inheritdoc />
        public bool IsGuidedTutorial => true;

        /// <inheritdoc />
        public int SmartSearchIndexedVersion => 0;

        /// <inheritdoc />
        public long VirtualCopyDate => 0;

        /// <inheritdoc />
        public bool IsVirtualCopy => false;

        /// <inheritdoc />
        public int VirtualCopyIndex => 0;

        /// <summary>
        /// The listener is discarded, so no behavior callbacks get wired.
        /// </summary>
        public void SetBehavior(IDAMImageModelBehavior eventsListener)
        {
        }

        /// <summary>
        /// default(ValueTask&lt;T&gt;) is already completed with a default result, so awaiting this
        /// yields null, not an empty list.
        /// </summary>
        public ValueTask<List<IDBImageStateWrapper>> GetImageStatesAsync()
        {
            return default;
        }

        /// <summary>
        /// This returns a completed Task whose result is null.
        /// </summary>
        public Task<IMemento<DBImageStateDTO>> SetStateAsync(IMemento<DBImageStateDTO> state)
        {
            return Task.FromResult<IMemento<DBImageStateDTO>>(null);
        }

        public void SetTutorialId(int tutorialId)
        {
        }

        /// <summary>
        /// Returns false even when ExivAttributes was passed in and IsRaw reads from it.
        /// </summary>
        public bool IsExivExist()
        {
            return false;
        }

        /// <inheritdoc />
        public void SetStateResources(List<string> resources)
        {
        }

        public void SetCurrentPluginState(string imageState, List<string> resources)
        {
        }

        public void NavigateToImage()
        {
        }

        public void NavigateToGallery()
        {
        }
        public void SaveImageState(IDBImageStateWrapper savingState)
        {
        }

        public bool GetIsImageAccessible() => true;

        public void AccessibilityUpdated()
        {
        }

        public void MergeState(IMemento<DBImageStateDTO> state)
        {
        }

        public void SetIsPreviewUpdating(bool isUpdating)
        {
        }

        public void EnqueueUpdatePreview()
        {
        }

        public void SetSmartSearchIndexed(int indexed)
        {
        }

        /// <inheritdoc />
        public void UpdateRawJpgAndVirtualCopyAttributes()
        {
        }

        /// <inheritdoc />
        public Task<int> GetVirtualCopiesCountAsync()
        {
            return Task.FromResult(0);
        }

        /// <summary>
        /// This returns a completed Task with an empty list. GetVirtualCopiesCountAsync completes with 0.
        /// </summary>
        public Task<List<IDBImageWrapper>> GetDBVirtualCopiesForImageAsync()
        {
            return Task.FromResult(new List<IDBImageWrapper>());
        }

        /// <inheritdoc />
        public void SetVirtualCopyIndex(int index)
        {

        }


        /// <inheritdoc />
        public void SetIsVirtualCopy(bool isVirtualCopy)
        {
        }

        /// <inheritdoc />
        public void SetVirtualCopyDate()
        {
        }

        /// <summary>
        /// No database manager backs this model, so callers get null.
        /// </summary>
        public IDBManager GetDBManager()
        {
            return null;
        }

        /// <inheritdoc />
        public void SetCurrentStateWithoutRaise(ImageStateArgs imageStateArgs, long modificationDate)
        {
        }

        /// <summary>
        /// Builds the size straight from the constructor values, e.g. width 6000 and height 4000
        /// give IntSize(6000, 4000).
        /// </summary>
        public IntSize GetCurrentImageSize()
        {
            return new IntSize(Width, Height);
        }

        public bool GetIsSupportedCloudState() => true;

        public void SaveImageAttributesToDataBase()
        {
        }

        public void SetLastEditTimestamp(long timestampUtc)
        {
        }
    }
}
