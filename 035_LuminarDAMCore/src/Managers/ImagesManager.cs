/*
 * Serves the catalogue's image models and the operations on them. The models are kept in the
 * storage's ImageCache and created from database records on demand; a record whose Guid is already
 * cached keeps its existing model. The counts skip images flagged IsRemoved. Removal flags images,
 * drops them from the cache and the database, announces it and asks for a backup. Attribute
 * changes go through a grouped state object that is either applied directly or run as an operation
 * that can be undone. Virtual copies are created in the database, wrapped, attached to their
 * folders and announced through several events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Core.DataModels.History;
using Common.Core.Interfaces;
using Common.Core.Models.State;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.UI.Interfaces;
using Common.Web.Cloud.DataModels;
using DBCoreWinWrapper;
using Luminar.Core.Documents;
using Luminar.Core.Storages;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.EventArgs;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.Core.Operations.Revertible;
using Luminar.DAM.Core.Storages;
using Luminar.DAM.Infrastructure.Interfaces;
using Prism.Events;
using Unity;

namespace Luminar.DAM.Core.Managers
{
    /// <summary>
    /// The catalogue's images: their models over the catalogue's records, what is kept of a file
    /// imported, their removal, their user attributes (one by one or as a step that can be undone)
    /// and their virtual copies.
    /// </summary>
    public class ImagesManager : IImagesManager
    {
        private readonly IDBManager _dbManager;
        private readonly DAMStorage _storage;
        private readonly ContainerEventManager _containerEventManager;
        private readonly IPreviewManager _previewManager;
        private readonly PathManager _pathManager;
        private readonly IOperationManager _operationManager;
        private readonly IBackupManager _backupManager;
        private readonly IImageLoader _imageLoader;
        private readonly ImageModelEventsGroup _imageModelEvents;
        private readonly IWindowBackgroundChanger _windowBackgroundChanger;
        private readonly IPreviewLoader _previewLoader;
        private readonly ISmartSearchManager _smartSearchManager;
        /// <summary>
        /// A rising counter handed to each AddNewImageArgs. Its increments are atomic, and its
        /// current value is announced when new images are added.
        /// </summary>
        private int _importIndex;

        public ImagesManager(IDBManager dbManager, DAMStorage storage, ContainerEventManager containerEventManager, IPreviewManager previewManager,
            IAdjustmentManager adjustmentManager, PathManager pathManager, ITaskManager taskManager, IOperationManager operationManager, IBackupManager backupManager,
            IFilePathsModel blackListManager, IDAMCatalogPathsProvider catalogPathsProvider, IImageLoader imageLoader, IWindowBackgroundChanger windowBackgroundChanger,
            IEventMediatorContainer mediatorContainer, IEventAggregator eventAggregator, IPreviewLoader previewLoader, ISmartSearchManager smartSearchManager,
            IDialogCreator dialogCreator)
        {
            // Only the database manager and the storage are required to be non-null. Several of
            // the other dependencies are used only through null-conditional calls or null checks.
            _dbManager = dbManager.OrThrowIfNull(nameof(dbManager));
            _storage = storage.OrThrowIfNull(nameof(storage));
            _containerEventManager = containerEventManager;
            _previewManager = previewManager;
            _pathManager = pathManager;
            _operationManager = operationManager;
            _backupManager = backupManager;
            _imageLoader = imageLoader;
            _imageModelEvents = mediatorContainer?.GetEvents<ImageModelEventsGroup>();
            _windowBackgroundChanger = windowBackgroundChanger;
            _previewLoader = previewLoader;
            _smartSearchManager = smartSearchManager;
        }

        /// <summary>
        /// Shows a screen-sized preview of the image as the window's background; nothing once cancelled.
        /// </summary>
        public void SetWindowsBackground(string imagePath, System.Threading.CancellationToken token)
        {
            // The preview is requested at the primary screen's size in device-independent units,
            // cut to whole numbers. The token is checked only after loading, so a cancel during
            // the load still pays for the load but skips the display.
            var preview = _previewLoader?.GetPreview(imagePath, new System.Drawing.Size((int)System.Windows.SystemParameters.PrimaryScreenWidth, (int)System.Windows.SystemParameters.PrimaryScreenHeight));
            if (preview != null && !token.IsCancellationRequested)
            {
                _windowBackgroundChanger?.SetPreview(new Common.Core.Images.Bitmap.BitmapImageControl(preview));
            }
        }

        /// <summary>
        /// A virtual copy of an image is about to be made.
        /// </summary>
        public event Action VirtualCopyCreationStarted;

        /// <summary>
        /// Virtual copies came into the catalogue.
        /// </summary>
        public event Action<IReadOnlyCollection<IDAMImageModel>> VirtualCopyAdded;

        public bool IsFoldersImporting { get; set; }

        public bool HasImages()
        {
            return GetTotalImagesCount() > 0;
        }

        /// <summary>
        /// The images of the catalogue that are not marked to be deleted.
        /// </summary>
        public int GetTotalImagesCount()
        {
            // Walks the whole cache on every call, and HasImages builds on this count.
            return _storage.ImageCache.GetAll().Count(x => !x.IsRemoved);
        }

        /// <summary>
        /// The saved states of those images.
        /// </summary>
        public async Task<int> GetTotalStatesCountAsync()
        {
            int count = 0;
            // States are loaded one image after another, each awaited in turn, so the time grows
            // with the number of images.
            foreach (var image in _storage.ImageCache.GetAll().Where(x => !x.IsRemoved))
            {
                count += (await image.GetImageStatesAsync()).Count;
            }

            return count;
        }

        /// <summary>
        /// The resource files that the saved states of those images use.
        /// </summary>
        public async Task<int> GetTotalResourcesCountAsync()
        {
            int count = 0;
            foreach (var image in _storage.ImageCache.GetAll().Where(x => !x.IsRemoved))
            {
                foreach (var state in await image.GetImageStatesAsync())
                {
                    // One database query per state: an image with 3 states adds the resource
                    // counts of those 3 queries.
                    count += (await _dbManager.GetResourcesByHistoryStateIDAsync(state.Id)).Count;
                }
            }

            return count;
        }

        /// <summary>
        /// The folders added to the catalogue.
        /// </summary>
        public int GetTotalRefFoldersCount()
        {
            return _dbManager.GetRefFolders().Count;
        }

        #region Models

        /// <summary>
        /// The models of the records given, in the folder path given; a record that has a model
        /// already keeps it.
        /// </summary>
        public List<IDAMImageModel> CreateImageModels(IEnumerable<IDBImageWrapper> records, FolderPathModel folderPath)
        {
            List<IDAMImageModel> models = new List<IDAMImageModel>();
            foreach (IDBImageWrapper record in records)
            {
                // The lookup by Guid means a record never gets two models; a new model is stored
                // with TryAdd and returned like a cached one.
                if (!_storage.ImageCache.TryGetImageModelByGuid(record.Guid, out IDAMImageModel model))
                {
                    model = CreateImageModel(record, folderPath);
                    _storage.ImageCache.TryAdd(model);
                }
                models.Add(model);
            }
            return models;
        }

        public async Task<List<IDAMImageModel>> GetExistingImageModelsAsync(DBPathWrapper path)
        {
            // Loads every image record and filters by path id in memory.
            List<IDBImageWrapper> records = (await _dbManager.GetAllImagesAsync().ConfigureAwait(false)).Where(x => x.PathId == path.Id).ToList();
            // Found by walking the folder tree, and null when no folder in the tree has this path
            // id.
            FolderPathModel folderPath = GetFolderPathModel(path.Id);
            return CreateImageModels(records, folderPath);
        }

        /// <summary>
        /// The model of the image a document was saved from, in the folder; the document's history
        /// becomes the image's states. Null when the image's file is not there.
        /// </summary>
        public async Task<IDAMImageModel> GetImageModelAsync(string imagePath, FolderNodeModel folder, List<HistoryStepInfo> historySteps, int activeHistoryStepIndex, FileInfo document)
        {
            // Returns null without touching the catalogue when the path is empty, the file is
            // missing or the folder has no path model.
            if (string.IsNullOrEmpty(imagePath) || !File.Exists(imagePath) || folder?.FolderPathModel == null)
            {
                return null;
            }
            FileInfo imageFile = new FileInfo(imagePath);
            // An image already cached for this file is reused. Otherwise a record is created in
            // the folder from the file's metadata and wrapped as a model.
            if (!_storage.ImageCache.TryGetImageByFileInfo(imageFile, out IDAMImageModel image))
            {
                ImageMetadata metadata = Converters.ExivAttributesHelper.GetImageMetadataDTO(IOContainer.Instance.Resolve<IExifLoader>(), imageFile);
                AddNewImageArgs args = CreateAddImageArgs(imageFile, folder, folder.FolderPathModel, metadata);
                // Stores the document's file name with the new record, or null when no document is
                // given.
                args.DocumentImageFileName = document?.Name;
                IDBImageWrapper record = _dbManager.AddImagesToFolder(args.ToSingleItemList(), folder.DBFolder, folder.FolderPathModel.DBPath).First();
                image = CreateImageModels(record.ToSingleItemList(), folder.FolderPathModel).First();
            }
            // Each history step becomes a database state, in the order of the steps.
            if (historySteps.HasItems())
            {
                List<IDBImageStateWrapper> states = new List<IDBImageStateWrapper>();
                foreach (HistoryStepInfo step in historySteps)
                {
                    states.Add(await _dbManager.CreateImageStateAsync(step.Name, step.Data, step.Hash, step.Guid, step.IsFirstStep, null, step.CropInfo,
                        (long)step.ImageOrientation, null).ConfigureAwait(false));
                }
                // The active index is clamped to the list: with 4 steps, an index of -1 gives 0
                // and an index of 9 gives 3.
                int currentIndex = Math.Min(Math.Max(activeHistoryStepIndex, 0), states.Count - 1);
                // The database receives the states and the current index first, and the model is
                // then updated to match.
                await _dbManager.SetImageStatesAsync(image, states, currentIndex).ConfigureAwait(false);
                image.AddStates(states);
                image.SetCurrentState(new ImageStateArgs(states[currentIndex], false, false));
            }
            return image;
        }

        public IDAMImageModel GetImageModel(CloudImage cloudImage)
        {
            // A linear search over the cache by cloud id, where the first match wins.
            return cloudImage == null ? null : _storage.ImageCache.GetAll().FirstOrDefault(x => x.CloudId == cloudImage.Id);
        }

        /// <summary>
        /// The models the catalogue has of the cloud's images; the cloud's images come into the
        /// catalogue by its download.
        /// </summary>
        public Task<List<IDAMImageModel>> GetOrCreateImageModelsAsync(List<CloudImage> cloudImages)
        {
            // Cloud images with no cached model are left out of the list.
            return Task.FromResult(cloudImages.OrEmptyIfNull().Select(GetImageModel).Where(x => x != null).ToList());
        }

        public AddNewImageArgs CreateAddImageArgs(FileInfo fileInfo, FolderNodeModel folder, FolderPathModel folderPath, ImageMetadata metadata)
        {
            // A missing file gives size 0 and creation date 0, and missing metadata gives 0 by 0
            // with no attributes. Both dates are Unix seconds in UTC, and the import date is the
            // moment of the call.
            return new AddNewImageArgs
            {
                FileName = fileInfo.Name,
                FileSize = fileInfo.Exists ? fileInfo.Length : 0,
                Width = metadata?.Width ?? 0,
                Height = metadata?.Height ?? 0,
                ExivAttributes = metadata?.Attributes,
                CreationDate = fileInfo.Exists ? new DateTimeOffset(fileInfo.CreationTimeUtc).ToUnixTimeSeconds() : 0,
                UnixImportDate = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                ImportIndex = System.Threading.Interlocked.Increment(ref _importIndex),
                ParentFolder = folder?.DBFolder,
                PathModel = folderPath?.DBPath,
            };
        }

        public void RaiseNewImagesAdded(IEnumerable<IDAMImageModel> images)
        {
            // Nothing is announced for an empty list. The import index raised is the counter's
            // value at that moment, which may be ahead of these images if other imports have taken
            // indexes since.
            List<IDAMImageModel> added = images.OrEmptyIfNull().ToList();
            if (added.Count > 0)
            {
                _imageModelEvents?.NewImagesAdded.Push(added);
                _smartSearchManager?.AddImages(added);
                _containerEventManager?.RaiseImportIndexIncremented(_importIndex);
            }
        }

        protected virtual IDAMImageModel CreateImageModel(IDBImageWrapper record, FolderPathModel folderPath)
        {
            // Dependencies are resolved from the container on each call. When no folder path is
            // given, it is found by a tree search for the record's PathId. The method is virtual,
            // so a subclass can build another model type.
            IExifLoader exifLoader = IOContainer.Instance.Resolve<IExifLoader>();
            ModelStateToDocumentStateBridge bridge = new ModelStateToDocumentStateBridge(new LuminarDeserializeSpecific(_imageLoader), _storage,
                IOContainer.Instance.Resolve<LuminarStorage>(), _previewManager);
            return new DAMImageModel(exifLoader, record, _dbManager, _operationManager, bridge, folderPath ?? GetFolderPathModel(record.PathId),
                IOContainer.Instance.Resolve<IDAMPathsProvider>(), _imageModelEvents);
        }

        private FolderPathModel GetFolderPathModel(long pathId)
        {
            return GetFolders(_storage.RootFolder).FirstOrDefault(x => x.FolderPathModel?.Id == pathId)?.FolderPathModel;
        }

        private static IEnumerable<FolderNodeModel> GetFolders(CatalogNodeModel node)
        {
            // A pre-order walk over every folder below the node, and an empty sequence for a null
            // node.
            return node == null ? Enumerable.Empty<FolderNodeModel>() : node.Children.OfType<FolderNodeModel>().SelectMany(x => GetFolders(x).Prepend(x));
        }

        #endregion

        #region Removal

        /// <summary>
        /// Takes the images out of the catalogue at once, without the trash; the nodes hear of it
        /// when raiseRemoved is set.
        /// </summary>
        public async Task RemoveImagesFromCatalogImmediately(List<IDAMImageModel> images, bool raiseRemoved = true)
        {
            // Nulls are dropped, and an empty list returns before anything changes.
            List<IDAMImageModel> removed = images.OrEmptyIfNull().Where(x => x != null).ToList();
            if (removed.Count == 0)
            {
                return;
            }
            // Models are flagged and dropped from the cache before the database delete is awaited.
            // The removed event and the backup request follow only after the delete has completed.
            removed.ForEach(x => x.SetMarkedToDelete(true));
            _storage.ImageCache.RemoveImagesByPathLink(removed);
            await _dbManager.RemoveImagesAsync(removed).ConfigureAwait(false);
            if (raiseRemoved)
            {
                _containerEventManager?.RaiseImagesRemoved(new ImagesRemovedArgs(_containerEventManager.LuminarContainer, removed));
            }
            _backupManager?.RequestBackup();
        }

        /// <summary>
        /// Takes the images in the trash out of the catalogue.
        /// </summary>
        public Task EmptyTrashAsync()
        {
            // Trashed images go through the same immediate removal, and the removed event is
            // raised for them.
            return RemoveImagesFromCatalogImmediately(_storage.ImageCache.GetAll().Where(x => x.IsTrashed).ToList());
        }

        #endregion

        #region Attributes

        public Task SetImagesRatingAttribute(List<IDAMImageModel> images, int rating, bool addToHistory)
        {
            return SetUserAttributesAsync(images, x => x.Rating = rating, addToHistory);
        }

        public Task SetImagesTrashedAttribute(List<IDAMImageModel> images, bool isTrashed, bool addToHistory)
        {
            return SetUserAttributesAsync(images, x =>
            {
                x.Trash = isTrashed;
                // The trash date is Unix seconds in UTC when an image is trashed, and 0 when it is
                // restored.
                x.TrashedDate = isTrashed ? DateTimeOffset.UtcNow.ToUnixTimeSeconds() : 0;
            }, addToHistory);
        }

        /// <summary>
        /// Marks the images as lost (their file is not where the catalogue has it) or found again.
        /// </summary>
        public void SetImagesLostAttribute(List<IDAMImageModel> images, bool isLost)
        {
            // Only images whose lost state actually changes are touched, so repeating a call
            // writes nothing and raises no event.
            List<IDAMImageModel> changed = images.OrEmptyIfNull().Where(x => x.IsLost != isLost).ToList();
            if (changed.Count == 0)
            {
                return;
            }
            changed.ForEach(x => x.SetIsLost(isLost));
            // The changed attributes are saved in one database call before the changed images are
            // announced.
            _dbManager.UpdateImagesAttributes(changed.Select(x => x.DBImage.UserAttributes));
            _imageModelEvents?.ImagesChanged.Push(changed);
        }

        /// <summary>
        /// Gives the images the attributes changed as given, as one step that can be undone when
        /// addToHistory is set.
        /// </summary>
        private async Task SetUserAttributesAsync(List<IDAMImageModel> images, Action<IDBUserImgAttribWrapper> change, bool addToHistory)
        {
            List<IDAMImageModel> targets = images.OrEmptyIfNull().Where(x => x != null).ToList();
            if (targets.Count == 0)
            {
                return;
            }
            DAMImageUserAttributesStatefulGroupModel group = new DAMImageUserAttributesStatefulGroupModel(_dbManager);
            DBImagesAttributesDTO attributes = new DBImagesAttributesDTO();
            foreach (IDAMImageModel image in targets)
            {
                group.AddImage(image);
                attributes.AddUserAttribute(image.Guid, image.DBImage.UserAttributes);
                // The change is applied to the DTO's entry for each image, fetched by its Guid,
                // and the group receives the result as one state.
                change(attributes.GetUserAttribute(image.Guid));
            }
            Memento<DBImagesAttributesDTO> state = new Memento<DBImagesAttributesDTO>(attributes);
            // With addToHistory set and an operation manager present, the change runs as an
            // operation that can be undone and nothing here awaits it. Otherwise the state is
            // applied directly and awaited.
            if (addToHistory && _operationManager != null)
            {
                _operationManager.Execute(new UserAttributesOperation().SetTarget(group).SetState(state).SetManager(_dbManager));
            }
            else
            {
                await group.SetStateAsync(state).ConfigureAwait(false);
            }
        }

        #endregion

        #region Virtual copies

        /// <summary>
        /// Makes a virtual copy of each image: a new image of the catalogue over the same file, in
        /// the same folder, with the image's current state.
        /// </summary>
        public async Task<List<IDAMImageModel>> CreateVirtualCopiesAsync(List<IDAMImageModel> images)
        {
            List<IDAMImageModel> sources = images.OrEmptyIfNull().Where(x => x != null).ToList();
            if (sources.Count == 0)
            {
                return new List<IDAMImageModel>();
            }
            // Raised before any database work, and only when there is at least one source.
            VirtualCopyCreationStarted?.Invoke();
            List<IDBImageWrapper> records = await _dbManager.CreateVirtualCopiesAsync(sources.Select(x => x.DBImage).ToList()).ConfigureAwait(false);
            // Records are paired with sources by index, so the database must return them in source
            // order. Each copy takes the folder path model of its source.
            List<IDAMImageModel> copies = records.Select((record, index) => CreateImageModels(record.ToSingleItemList(), sources[index].GetPath().FolderPathModel).First()).ToList();
            // Copies are grouped by path id so each folder gets its new children in one call; a
            // path id with no folder in the tree is skipped.
            foreach (IGrouping<long, IDAMImageModel> folderCopies in copies.GroupBy(x => x.PathId))
            {
                GetFolders(_storage.RootFolder).FirstOrDefault(x => x.FolderPathModel?.Id == folderCopies.Key)?.AddChildImageModels(folderCopies.ToList());
            }
            // Three announcements follow in order: the general new-images event with search
            // indexing, then the container's virtual-copies event for the current node, then
            // VirtualCopyAdded.
            RaiseNewImagesAdded(copies);
            _containerEventManager?.RaiseVirtualCopiesAdded(_containerEventManager.CreateImagesUpdatedArgs(copies, Enums.ImagesUpdateModeEnum.Add, _storage.CurrentNode));
            VirtualCopyAdded?.Invoke(copies);
            return copies;
        }

        #endregion
    }
}
