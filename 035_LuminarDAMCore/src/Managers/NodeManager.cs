/*
 * Builds and keeps one container's catalogue tree, under three roots: folders, collections
 * (albums) and favourites (smart filters). InitNodesAsync first makes the smart filter nodes and
 * the folder nodes from the database's ref folders and paths, raises RootNodesInitialized, then
 * loads every image record, gives each folder the images of its path, builds the collections from
 * image Ids and fills each smart filter through its select query before raising
 * AllNodesInitialized. Later calls add, import, move and remove folders and images, keeping the
 * database, the storage's image cache and the nodes in step. Removals reported by the container
 * event manager reach all three roots and are raised again. The smart filter dictionary is shared
 * state and is read and written only under a lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Files.FileSystem;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Models;
using Common.Localizer.Helpers;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using DBCoreWinWrapper;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.EventArgs;
using Luminar.DAM.Core.Helpers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Managers.Nodes;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Core.Storages;
using Prism.Events;

namespace Luminar.DAM.Core.Managers
{
    /// <summary>
    /// Holds the catalogue tree of one container: the folders added to the catalogue and those in
    /// them, the albums and the smart filters (shortcuts). It builds the tree from the catalogue,
    /// gives each node its images, and keeps the smart filters' images as the images change.
    /// </summary>
    public class NodeManager : INodeManager, IRefFolderUpdater
    {
        private readonly MainContainer _mainContainer;
        private readonly bool _isCloud;
        private readonly ContainerEventManager _containerEventManager;
        private readonly IDBManager _dbManager;
        private readonly DAMStorage _storage;
        private readonly PathManager _pathManager;
        private readonly ImagesManager _imagesManager;
        private readonly ISmartFilterNameConverter _smartFilterNameConverter;
        private readonly ILicenseChecker _licenseChecker;
        private readonly IExtensionsManager _extensionsManager;
        private readonly PortfolioManager _portfolioManager;
        private readonly ImportManager _importManager;
        private readonly IFilePathsModel _blackListManager;
        private readonly IgnorePathsProvider _ignorePathsProvider;
        private readonly NodeNavigator _nodeNavigator;
        private readonly IDialogCreator _dialogCreator;
        /// <summary>
        /// Smart filters by node Id, filled by AddSmartFilter and read by GetSmartFilters; every
        /// access locks this dictionary.
        /// </summary>
        private readonly Dictionary<long, SmartFilterModel> _smartFilters = new Dictionary<long, SmartFilterModel>();
        /// <summary>
        /// InitNodesAsync reads its token at the start; StopLoadFolders cancels it and swaps in a
        /// new source, so only a load already running sees that cancellation.
        /// </summary>
        private CancellationTokenSource _loadFoldersTokenSource = new CancellationTokenSource();

        public NodeManager(MainContainer mainContainer, bool isCloud, ContainerEventManager containerEventManager, IDBManager dbManager, DAMStorage storage,
            FileSystemManager fileSystemManager, PathManager pathManager, ITaskManager taskManager, IFilePathsModel blackListManager, ImagesManager imagesManager,
            IBackupManager backupManager, IgnorePathsProvider ignorePathsProvider, ImportManager importManager, ImportForQuickEditsManager importForQuickEditsManager,
            ISmartFilterNameConverter smartFilterNameConverter, IDispatcher dispatcher, IRightPanelNavigationModel rightPanelNavigationModel, NodeNavigator nodeNavigator,
            IDialogCreator dialogCreator, IEventMediatorContainer mediatorContainer, IRawJpgPairManager rawJpgPairManager, IImageImportingManager imageUpdatingManager,
            ILicenseChecker licenseChecker, IEventAggregator eventAggregator, GalleryManager galleryManager, ISmartSearchManager smartSearchManager,
            PortfolioManager portfolioManager, VideoAttributesManager videoAttributesManager, IExtensionsManager extensionsManager)
        {
            _mainContainer = mainContainer;
            _isCloud = isCloud;
            _containerEventManager = containerEventManager;
            _dbManager = dbManager;
            _storage = storage;
            _pathManager = pathManager;
            _imagesManager = imagesManager;
            _smartFilterNameConverter = smartFilterNameConverter;
            _licenseChecker = licenseChecker;
            _extensionsManager = extensionsManager;
            _portfolioManager = portfolioManager;
            _importManager = importManager;
            _blackListManager = blackListManager;
            _ignorePathsProvider = ignorePathsProvider;
            _nodeNavigator = nodeNavigator;
            _dialogCreator = dialogCreator;
            ImportForQuickEditsManager = importForQuickEditsManager;
            FavoriteShortcutsManager = new FavoriteShortcutsManager(dbManager);

            // The three roots exist from construction, empty until InitNodesAsync fills them; the
            // storage's RootFolder and the navigator's Init come after, since both use this
            // manager's roots.
            RootFolder = new RootFolderNodeModel(this, containerEventManager);
            RootCollection = new CollectionNodeModel(null, null, this, dbManager, containerEventManager);
            RootFavorites = new RootFavoritesNodeModel(this, containerEventManager);
            _storage.RootFolder = RootFolder;
            _nodeNavigator.Init(this);

            // The event manager may be null; then removals are never forwarded to the nodes.
            if (_containerEventManager != null)
            {
                _containerEventManager.ImagesRemoved += OnImagesRemoved;
            }
        }

        /// <summary>
        /// Raised once the smart filter and folder nodes exist, before any image record is read.
        /// </summary>
        public event Action RootNodesInitialized;

        /// <summary>
        /// Raised last in InitNodesAsync, when folders, collections and smart filters all have
        /// their images.
        /// </summary>
        public event Action AllNodesInitialized;

        /// <summary>
        /// Raised by OnImagesRemoved only after all three roots were told of the removal.
        /// </summary>
        public event Action<IReadOnlyCollection<IDAMImageModel>> ImagesRemoved;

        /// <summary>
        /// A folder was added to the catalogue.
        /// </summary>
        public event Action<FolderNodeModel> FolderAdded;

        public INodeNavigator NodeNavigator => _nodeNavigator;

        public CatalogNodeModel CurrentNode => _nodeNavigator.CurrentNode;

        public RootFolderNodeModel RootFolder { get; }

        public CollectionNodeModel RootCollection { get; }

        public RootFavoritesNodeModel RootFavorites { get; }

        public FavoriteShortcutsManager FavoriteShortcutsManager { get; }

        public ImportForQuickEditsManager ImportForQuickEditsManager { get; }

        #region Init

        /// <summary>
        /// Builds the tree from the catalogue: the shortcuts, the folders, then the images of the
        /// folders, the albums and the shortcuts.
        /// </summary>
        public async Task InitNodesAsync(bool isCloud)
        {
            // Cancellation is checked only once, right after the database read; a stop after that
            // point does not halt the rest of the load.
            CancellationToken token = _loadFoldersTokenSource.Token;
            CreateSmartFilters();
            Dictionary<long, FolderNodeModel> folders = CreateFolders();
            RootNodesInitialized?.Invoke();

            List<IDBImageWrapper> records = await _dbManager.GetAllImagesAsync().ConfigureAwait(false);
            token.ThrowIfCancellationRequested();
            List<IDAMImageModel> images = new List<IDAMImageModel>();
            // Records are grouped by PathId: records on paths 5, 5 and 9 give two groups. A group
            // whose path has no folder node still gets image models, with a null folder path
            // model; they reach the smart filters and collections but no folder.
            foreach (IGrouping<long, IDBImageWrapper> pathImages in records.GroupBy(x => x.PathId))
            {
                folders.TryGetValue(pathImages.Key, out FolderNodeModel folder);
                List<IDAMImageModel> folderImages = _imagesManager.CreateImageModels(pathImages, folder?.FolderPathModel);
                images.AddRange(folderImages);
                if (folder != null)
                {
                    // Folders get their images one after another, each awaited before the next
                    // group is made.
                    await folder.SetImagesFromDBAsync(folderImages).ConfigureAwait(false);
                }
            }
            // Collections come after every image model exists, since they pick their images by Id
            // from this list.
            CreateCollections(images);
            foreach (SmartFilterModel smartFilter in GetSmartFilters())
            {
                // A filter without a select query takes every image loaded; the others take only
                // the images whose database record matches the query.
                smartFilter.AddImagesToFilter(smartFilter.SelectQuery == null ? images : images.Where(x => smartFilter.SelectQuery.IsMatch(x.DBImage)).ToList());
            }
            AllNodesInitialized?.Invoke();
        }

        public async Task InitWebPagesNodeAsync()
        {
            // Without a portfolio manager there are no web-page albums to refresh.
            if (_portfolioManager == null)
            {
                return;
            }
            await _portfolioManager.RefreshAlbumsAsync().ConfigureAwait(false);
        }

        public void NavigateToStartNode()
        {
            _nodeNavigator.SetCurrentNodeFromSettings();
        }

        public void StopLoadFolders()
        {
            // The old source is cancelled and replaced, so the next load starts with a token that
            // is not yet cancelled.
            _loadFoldersTokenSource.Cancel();
            _loadFoldersTokenSource = new CancellationTokenSource();
        }

        private void CreateSmartFilters()
        {
            // The nodes go under RootFavorites in the order of these calls.
            AddSmartFilter(DefaultSmartFiltersEnum.AllPhotos, "All Photos");
            AddSmartFilter(DefaultSmartFiltersEnum.Picked, "Favorites");
            AddSmartFilter(DefaultSmartFiltersEnum.Rejected, "Rejected");
            AddSmartFilter(DefaultSmartFiltersEnum.RecentEdits, "Recently Edited");
            AddSmartFilter(DefaultSmartFiltersEnum.RecentAdded, "Recently Added");
            AddSmartFilter(DefaultSmartFiltersEnum.LostEdits, "Lost Edits");
            AddSmartFilter(DefaultSmartFiltersEnum.Trash, "Trash");
            AddSmartFilter(DefaultSmartFiltersEnum.Tutorial, "Tutorial");
            // The local tree's phone node takes no images: the library shows the cloud catalogue's
            // node in its place.
            AddSmartFilter(DefaultSmartFiltersEnum.LuminarMobile, "Luminar Mobile");
        }

        private void AddSmartFilter(DefaultSmartFiltersEnum type, string name)
        {
            // The record is found or made by the enum's name, then its Id is set to the fixed Id
            // of the type, so the node, and its key in _smartFilters, has that Id.
            DBSmartFilterWrapper dbSmartFilter = _dbManager.GetOrCreateSmartFilter(type.ToString(), name);
            dbSmartFilter.Id = SmartFilterNodeManager.GetDefaultSmartFilterId(type);
            DBImageSelectWrapper selectQuery = SmartFilterNodeManager.CreateSelectQuery(type);
            // Four types get their own node class and the rest the plain one; the LuminarMobile
            // arm also stores its node on the storage by the assignment inside it.
            SmartFilterNodeModel node = type switch
            {
                DefaultSmartFiltersEnum.Tutorial => new TutorialNodeModel(type, RootFavorites, this, _licenseChecker, dbSmartFilter, selectQuery, _smartFilterNameConverter, _containerEventManager),
                DefaultSmartFiltersEnum.LuminarMobile => _storage.LuminarMobileNodeModel = new LuminarMobileNodeModel(type, RootFavorites, this, dbSmartFilter, selectQuery, _containerEventManager, _licenseChecker, _extensionsManager),
                DefaultSmartFiltersEnum.RecentSearch => new RecentlySearchedNodeModel(type, RootFavorites, this, dbSmartFilter, selectQuery, _containerEventManager),
                DefaultSmartFiltersEnum.AllPhotos => new AllPhotosNodeModel(type, RootFavorites, this, dbSmartFilter, selectQuery, _containerEventManager),
                _ => new SmartFilterNodeModel(type, RootFavorites, this, dbSmartFilter, selectQuery, _containerEventManager)
            };
            RootFavorites.AddChild(node);
            // A second filter with the same Id replaces the first in the dictionary, while both
            // stay children of RootFavorites.
            lock (_smartFilters)
            {
                _smartFilters[node.Id] = node;
            }
        }

        /// <summary>
        /// The folder nodes of the catalogue's paths: the folders added to it under the root, the
        /// others under the nearest folder that holds them.
        /// </summary>
        private Dictionary<long, FolderNodeModel> CreateFolders()
        {
            // Keyed by path Id, which InitNodesAsync matches against each image record's PathId.
            Dictionary<long, FolderNodeModel> folders = new Dictionary<long, FolderNodeModel>();
            List<DBPathWrapper> paths = _dbManager.GetPaths();
            foreach (DBRefFolderWrapper refFolder in _dbManager.GetRefFolders())
            {
                // A ref folder whose path record is missing is skipped, together with every path
                // under it.
                DBPathWrapper refPath = paths.FirstOrDefault(x => x.Id == refFolder.PathId);
                if (refPath == null)
                {
                    continue;
                }
                FolderNodeModel refNode = CreateFolderNode(refPath, refFolder, RootFolder);
                folders[refPath.Id] = refNode;
                // Paths are taken shortest first, so a parent is already in the dictionary before
                // its children: A\B comes before A\B\C, which then goes under B.
                foreach (DBPathWrapper path in paths.Where(x => x.RefFolderId == refFolder.Id && x.Id != refPath.Id).OrderBy(x => x.Path.WinPath.Length))
                {
                    string fullPath = GetFullPath(path);
                    // Of the folders of this same ref folder that hold the path, the one with the
                    // longest path is the nearest; when none holds it, the path goes straight
                    // under the ref folder's node.
                    FolderNodeModel parent = folders.Values.Where(x => x.DBFolder == refFolder && IsInside(fullPath, x.Path)).OrderByDescending(x => x.Path.Length).FirstOrDefault() ?? refNode;
                    folders[path.Id] = CreateFolderNode(path, refFolder, parent);
                }
            }
            return folders;
        }

        private void CreateCollections(IReadOnlyCollection<IDAMImageModel> images)
        {
            // Grouping by Id keeps the first model of an Id seen twice, so a duplicate cannot make
            // ToDictionary throw.
            Dictionary<long, IDAMImageModel> imagesById = images.GroupBy(x => x.Id).ToDictionary(x => x.Key, x => x.First());
            // Key 0 maps to RootCollection, so a collection with ParentId 0 goes at the top of the
            // album tree.
            Dictionary<long, CollectionNodeModel> collections = new Dictionary<long, CollectionNodeModel> { [0] = RootCollection };
            List<DBFilterWrapper> pending = _dbManager.GetCollections().OrderBy(x => x.Order).ToList();
            // Each pass builds the collections whose parent is already built, in their Order
            // within the pass; a child listed before its parent waits for a later pass.
            while (pending.Count > 0)
            {
                List<DBFilterWrapper> ready = pending.Where(x => collections.ContainsKey(x.Row.ParentId)).ToList();
                if (ready.Count == 0)
                {
                    // When no collection is ready, the remaining ones have no built parent, and
                    // they are left out instead of looping again.
                    break;
                }
                foreach (DBFilterWrapper dbFilter in ready)
                {
                    CollectionNodeModel parent = collections[dbFilter.Row.ParentId];
                    CollectionNodeModel collection = new CollectionNodeModel(dbFilter, parent, this, _dbManager, _containerEventManager);
                    parent.AddChild(collection);
                    // Image Ids that are not among the loaded images are skipped.
                    collection.SetImagesFromDBAsync(dbFilter.Row.ImageIds.Where(imagesById.ContainsKey).Select(x => imagesById[x]));
                    collections[dbFilter.Id] = collection;
                    pending.Remove(dbFilter);
                }
            }
        }

        #endregion

        #region Folders

        /// <summary>
        /// Adds the folder at path to the catalogue: under the root it is a folder of its own,
        /// under another folder it is one of that folder's. An existing folder is given back.
        /// </summary>
        public FolderNodeModel AddFolder(string path, FolderNodeModel parent)
        {
            // The path is made absolute and loses any trailing separator, so it compares equal to
            // node paths, which FindFolder matches case-insensitively.
            string fullPath = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            FolderNodeModel existing = FindFolder(fullPath);
            if (existing != null)
            {
                return existing;
            }
            VolumeModel volume = _pathManager.GetVolumeModelForPath(fullPath);
            // The ref folder that holds the path, if any; IsInside needs a separator after the
            // folder, so C:\Photos2 is not inside C:\Photos.
            FolderNodeModel refFolder = GetFolders(RootFolder).FirstOrDefault(x => x.IsRefFolder && IsInside(fullPath, x.Path));
            // With no parent, the root as parent, or no ref folder holding the path, the folder
            // becomes a new ref folder at the top of the tree.
            if (parent == null || parent is RootFolderNodeModel || refFolder == null)
            {
                DBPathWrapper refPath = _dbManager.AddRefFolder(volume.GetPathWithoutVolume(fullPath), volume.RootName);
                // The ref folder record is looked up by the path just added; First throws if the
                // database has none for it.
                DBRefFolderWrapper dbRefFolder = _dbManager.GetRefFolders().First(x => x.PathId == refPath.Id);
                FolderNodeModel folder = CreateFolderNode(refPath, dbRefFolder, RootFolder);
                FolderAdded?.Invoke(folder);
                return folder;
            }
            // Otherwise the path is recorded under the holding ref folder and the node goes under
            // the deepest folder that holds it, which can be the ref folder itself; the parent
            // argument only chooses between the two branches.
            DBPathWrapper dbPath = _dbManager.GetOrAddPath(volume.GetPathWithoutVolume(fullPath), volume.RootName, refFolder.DBFolder.Id);
            FolderNodeModel nearest = GetFolders(refFolder).Prepend(refFolder).Where(x => IsInside(fullPath, x.Path)).OrderByDescending(x => x.Path.Length).First();
            FolderNodeModel subFolder = CreateFolderNode(dbPath, refFolder.DBFolder, nearest);
            FolderAdded?.Invoke(subFolder);
            return subFolder;
        }

        /// <summary>
        /// Adds the folder at path with its images, and the folders in it with theirs when
        /// includeSubfolders is set.
        /// </summary>
        public async Task<FolderNodeModel> ImportFolderAsync(string path, FolderNodeModel parent, bool includeSubfolders, CancellationToken token,
            Common.Infrastructure.DataModels.Abstract.ProgressReporter progressReporter = null)
        {
            // Checked once per folder, so a cancellation stops the recursion at the next folder;
            // the import itself gets the token too.
            token.ThrowIfCancellationRequested();
            FolderNodeModel folder = AddFolder(path, parent);
            await _importManager.AddImagesToFolderAsync(folder, token, progressReporter: progressReporter).ConfigureAwait(false);
            if (includeSubfolders)
            {
                // Subfolders the ignore provider flags are skipped, and with no provider none are;
                // the rest are imported one after another, depth first, each with this folder as
                // parent.
                foreach (string directory in Directory.EnumerateDirectories(folder.Path).Where(x => _ignorePathsProvider?.IsIgnored(x) != true))
                {
                    await ImportFolderAsync(directory, folder, true, token, progressReporter).ConfigureAwait(false);
                }
            }
            return folder;
        }

        /// <summary>
        /// What was created and deleted on disk in a folder of the catalogue: the images of the
        /// files deleted are lost; the files created come in, and a lost image whose file turns up
        /// in another folder of the catalogue (the same name and size) moves there and is found.
        /// </summary>
        public void UpdateRootRefFolderContent(RefFolderUpdateParameters updateParams)
        {
            // Every cached image, taken once before the removed and added paths are applied.
            List<IDAMImageModel> images = _storage.ImageCache.GetAll();
            // An image turns lost when its file path equals a removed path or lies inside a
            // removed folder, case ignored; images already lost are not set again, and a null
            // RemovedPaths removes nothing.
            List<IDAMImageModel> lost = images.Where(x => !x.IsLost && updateParams.RemovedPaths.OrEmptyIfNull()
                .Any(path => string.Equals(x.GetImagePath(), path, StringComparison.OrdinalIgnoreCase) || IsInside(x.GetImagePath(), path))).ToList();
            _imagesManager.SetImagesLostAttribute(lost, true);

            List<string> added = updateParams.AddedPaths.OrEmptyIfNull().ToList();
            // Added directories are imported whole, with their subfolders, without waiting; their
            // errors are only logged.
            foreach (string directory in added.Where(Directory.Exists))
            {
                // The directory goes under the deepest folder in the tree that holds it, or under
                // the ref folder of the update when none does.
                FolderNodeModel parent = GetNearestFolder(directory) ?? updateParams.RefFolder;
                ImportFolderAsync(directory, parent, true, CancellationToken.None).DontAwaitLogError();
            }
            // Added files that exist, have an image or video file name and are not black-listed
            // are grouped by their directory.
            foreach (IGrouping<string, FileInfo> directoryFiles in added.Where(x => File.Exists(x) && (Common.Files.Helpers.ImageFileTypes.CheckFileName(x) || Common.Files.Helpers.VideoFileTypes.CheckFileName(x)) && !_blackListManager.IsInBlackList(x))
                         .Select(x => new FileInfo(x)).GroupBy(x => x.DirectoryName))
            {
                // The directory's folder node is found, or added under its nearest folder or the
                // update's ref folder.
                FolderNodeModel folder = FindFolder(directoryFiles.Key) ?? AddFolder(directoryFiles.Key, GetNearestFolder(directoryFiles.Key) ?? updateParams.RefFolder);
                foreach (FileInfo file in directoryFiles)
                {
                    // Only a lost image whose folder path model is a different object from this
                    // folder's is moved, before the files are imported.
                    if (_storage.ImageCache.TryGetLostImageByFileInfo(file, out IDAMImageModel image) && !ReferenceEquals(image.GetPath().FolderPathModel, folder.FolderPathModel))
                    {
                        MoveImage(image, folder);
                    }
                }
                // All of the directory's files then go to the import manager for this folder,
                // moved ones included.
                _importManager.AddValidatedDataToFolder(folder, directoryFiles.ToList(), CancellationToken.None);
            }
        }

        /// <summary>
        /// The image's file is now in the folder given: the image follows it there.
        /// </summary>
        private void MoveImage(IDAMImageModel image, FolderNodeModel destination)
        {
            // The image leaves its old folder node and the cache's path link while it still has
            // its old path; then the database and the model get the new folder, and only after
            // that is it cached again and added to the destination.
            if (NodeManagerHelper.TryGetDirectory(image.PathId, _storage, out FolderNodeModel source))
            {
                source.RemoveImagesFromNode(image.ToSingleItemList());
            }
            _storage.ImageCache.RemoveImagesByPathLink(image.ToSingleItemList());
            _dbManager.ChangeImagesFolderSync(image.ToSingleItemList(), destination.FolderPathModel);
            image.GetPath().FolderPathModel = destination.FolderPathModel;
            _storage.ImageCache.TryAdd(image);
            destination.AddChildImageModels(image);
        }

        /// <summary>
        /// Images dropped on a folder: each file moves into the folder and the catalogue's images of
        /// it (virtual copies too) follow it. A file that cannot be moved stays with its images, and
        /// the files left are named in an error.
        /// </summary>
        public void MoveImagesToFolder(IEnumerable<IDAMImageModel> images, FolderNodeModel destination)
        {
            // A new file system object is made here for the moves.
            FileSystem fileSystem = new FileSystem();
            List<string> failed = new List<string>();
            // Images whose PathId equals the destination's Id are skipped, and paths are
            // deduplicated case-insensitively, so a file with virtual copies moves once.
            foreach (string path in images.Where(x => x.PathId != destination.Id).Select(x => x.GetImagePath()).Distinct(StringComparer.OrdinalIgnoreCase).ToList())
            {
                // A failed move records only the file name, and every image of that file stays
                // where it was.
                if (!fileSystem.FileInfo.New(path).TryMoveTo(fileSystem.DirectoryInfo.New(destination.Path)))
                {
                    failed.Add(Path.GetFileName(path));
                    continue;
                }
                // Every cached image with this path follows the file, even one not in the dropped
                // list, such as a virtual copy.
                foreach (IDAMImageModel image in _storage.ImageCache.GetAll().Where(x => string.Equals(x.GetImagePath(), path, StringComparison.OrdinalIgnoreCase)))
                {
                    MoveImage(image, destination);
                }
            }
            // One error lists all failed files, shown only after every move was tried.
            if (failed.Count > 0)
            {
                _dialogCreator.MessageBox.ShowError(TranslatorExtension.Translate("Error"),
                    string.Format(TranslatorExtension.Translate("The files {0} could not be moved to {1}."), string.Join(", ", failed), destination.Path));
            }
        }

        private FolderNodeModel GetNearestFolder(string path)
        {
            // The deepest folder in the whole tree that strictly holds path, or null; a folder
            // equal to path does not count, since IsInside needs a separator after it.
            return GetFolders(RootFolder).Where(x => IsInside(path, x.Path)).OrderByDescending(x => x.Path.Length).FirstOrDefault();
        }

        /// <summary>
        /// The catalogue's folder at path; null when it has none.
        /// </summary>
        public FolderNodeModel FindFolder(string path)
        {
            string fullPath = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            // Searches every folder under the root on each call, comparing case-insensitively with
            // the normalised path.
            return GetFolders(RootFolder).FirstOrDefault(x => string.Equals(x.Path, fullPath, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Takes a folder added to the catalogue out of it, with its images.
        /// </summary>
        public async Task RemoveRefFolderAsync(FolderNodeModel folder)
        {
            // The images are gathered first, while the node still holds them; then the record and
            // the node go, and the images leave the catalogue last.
            List<IDAMImageModel> images = folder.GetAllImages().ToList();
            _dbManager.RemoveRefFolder(folder.DBFolder.Id);
            folder.Remove();
            await _imagesManager.RemoveImagesFromCatalogImmediately(images).ConfigureAwait(false);
        }

        public IEnumerable<(FolderNodeModel Node, int Level)> GetNodeWithChildrenForRoot(int depth)
        {
            // Levels start at 1 for the root's children: with depth 2 the children and
            // grandchildren are given, each node before its own children, and depth 0 gives
            // nothing.
            return GetFoldersWithLevel(RootFolder, 1, depth);
        }

        private IEnumerable<(FolderNodeModel Node, int Level)> GetFoldersWithLevel(CatalogNodeModel parent, int level, int depth)
        {
            // Recursion stops once the level passes depth, so deeper folders are never visited.
            if (level > depth)
            {
                yield break;
            }
            foreach (FolderNodeModel child in parent.Children.OfType<FolderNodeModel>())
            {
                yield return (child, level);
                foreach ((FolderNodeModel Node, int Level) descendant in GetFoldersWithLevel(child, level + 1, depth))
                {
                    yield return descendant;
                }
            }
        }

        public bool HasNodes()
        {
            return RootFolder.Children.Count > 0;
        }

        public bool HasCollections()
        {
            return RootCollection.Children.Count > 0;
        }

        private FolderNodeModel CreateFolderNode(DBPathWrapper dbPath, DBRefFolderWrapper refFolder, CatalogNodeModel parent)
        {
            // The volume is looked up by the stored volume root first, and by the full path only
            // when that finds none.
            VolumeModel volume = _pathManager.GetVolumeModelForPath(dbPath.VolumeRoot) ?? _pathManager.GetVolumeModelForPath(GetFullPath(dbPath));
            FolderNodeModel folder = new FolderNodeModel(new FolderPathModel(_dbManager, _pathManager, dbPath, volume), refFolder, parent, this, _containerEventManager);
            // The node is attached to its parent here, so callers only keep or raise it.
            parent.AddChild(folder);
            return folder;
        }

        private static string GetFullPath(DBPathWrapper path)
        {
            // Missing parts count as empty; Path.Combine returns the second part alone when that
            // part is rooted.
            return Path.Combine(path.VolumeRoot ?? string.Empty, path.Path?.WinPath ?? string.Empty);
        }

        private static bool IsInside(string path, string folder)
        {
            // True only for paths strictly below the folder: for folder C:\A, C:\A\b.jpg is inside
            // but C:\A itself and C:\AB are not; a trailing separator on the folder is trimmed
            // first.
            return path.StartsWith(folder.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        private static IEnumerable<FolderNodeModel> GetFolders(CatalogNodeModel node)
        {
            // Every folder below node, depth first, each before its own descendants; the tree is
            // walked anew on every call.
            return node.Children.OfType<FolderNodeModel>().SelectMany(x => GetFolders(x).Prepend(x));
        }

        #endregion

        #region Smart filters and images

        public SmartFilterNodeModel GetSmartFilterModel(DefaultSmartFiltersEnum type)
        {
            // Read from RootFavorites' children, not from the _smartFilters dictionary.
            return RootFavorites.GetSmartFilter(type);
        }

        public void RemoveSmartFilterFromCache(long id)
        {
            // Only the dictionary entry goes; the node stays under RootFavorites.
            lock (_smartFilters)
            {
                _smartFilters.Remove(id);
            }
        }

        public void UpdateIsImagesInQuery(IReadOnlyCollection<IDAMImageModel> images, SmartFilterModel smartFilter)
        {
            // A filter without a query keeps its images as they are.
            if (smartFilter.SelectQuery == null)
            {
                return;
            }
            // The query is asked as each image is taken, not now: an update that runs after a later
            // one then still finds the images as they are.
            smartFilter.UpdateQueryImagesAsync(images.Select(x => new QueryImageDataModel(x, smartFilter.SelectQuery.IsMatch(x.DBImage))));
        }

        public bool IsAnyNonSampleImages()
        {
            // True as soon as one cached image has TutorialId 0.
            return _storage.ImageCache.GetAll().Any(x => x.TutorialId == 0);
        }

        public void ImagesRemovedFromCatalog()
        {
            // Counts are refreshed root by root; under favourites each smart filter node refreshes
            // its own, over a copy of the children list.
            RootFolder.UpdateImagesCount();
            RootCollection.UpdateImagesCount();
            RootFavorites.Children.ToList().ForEach(x => x.UpdateImagesCount());
        }

        private List<SmartFilterModel> GetSmartFilters()
        {
            lock (_smartFilters)
            {
                // A copy made under the lock, so callers can walk it while filters are added or
                // removed.
                return _smartFilters.Values.ToList();
            }
        }

        /// <summary>
        /// Images that left the catalogue leave every node.
        /// </summary>
        private void OnImagesRemoved(ImagesRemovedArgs args)
        {
            // Each root passes the removal down its own tree; ImagesRemoved subscribers hear of it
            // only after all three roots are updated.
            foreach (CatalogNodeModel root in new CatalogNodeModel[] { RootFolder, RootCollection, RootFavorites })
            {
                root.NotifyImagesRemoved(args);
            }
            ImagesRemoved?.Invoke(args.ImageModels);
        }

        #endregion
    }
}
