using Common.Core.Containers.Models;
using Common.Core.Interfaces;
using Common.Core.Managers;
using Common.Core.Settings;
using Common.Core.Tasks;
using Common.Core.Tasks.PriorityQueuedTasks;
using Common.Files.Extensions;
using Common.Files.Models.FileSystemWatcherEvents;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Errors;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Enums.Dialogs;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Interfaces.MonitoringSession;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Structures;
using Common.Infrastructure.Structures.Dialog;
using Common.Native.Helpers;
using Common.Settings;
using Common.UI.Helpers;
using Common.UI.Interfaces;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar.DAM.Core.App;
using Luminar.DAM.Core.Collections;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.Helpers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Import;
using Luminar.DAM.Core.Providers;
using Luminar.DAM.Core.Services;
using Luminar.DAM.Core.Services.Files;
using Luminar.DAM.Core.Services.ImageLoading;
using Luminar.DAM.Core.Services.Interfaces;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Core.Storages;
using Luminar.DAM.Infrastructure.Interfaces;
using Luminar5.UI.Models.Search;
using Prism.Events;
using System;
using System.IO;
using System.IO.Abstractions;
using System.Threading.Tasks;
using Unity;
using IPathsProvider = Common.Infrastructure.ApplicationEnvironment.IPathsProvider;

// ReSharper disable AsyncConverter.AsyncAwaitMayBeElidedHighlighting

namespace Luminar.DAM.Core.Containers
{
    /// <summary>
    /// Holds the catalogue's managers as properties; most stay null until InitializeAsync has run,
    /// and PortfolioManager plus the sync services also stay null in some cloud or Chinese-version
    /// modes.
    /// </summary>
    public class LuminarContainer : IDisposable
    {
        private readonly MainContainer _mainContainer;
        private readonly IPluginHelper _pluginHelper;
        private readonly IDAMPathsProvider _pathsProvider;
        private readonly IRestoreFromBackupDialog _autoBackupDialog;
        private readonly IDBUpdateTracker _dbUpdateTracker;
        private readonly IDialogCreator _dialogCreator;
        private readonly IApplicationInfo _applicationInfo;
        private readonly IDAMSettings _damSettings;
        private readonly IEventAggregator _eventAggregator;
        private readonly IDispatcher _dispatcher;
        private readonly GalleryManager _galleryManager;
        private readonly DeviceNotificationListener _deviceNotificationListener;
        private readonly IWindowBackgroundChanger _windowBackgroundChanger;
        private readonly IEventMediatorContainer _mediatorContainer;
        private readonly IPreviewLoader _previewLoader;
        private readonly IgnorePathsProvider _ignorePathsProvider;
        private readonly IExifLoader _exifLoader;
        private readonly IImageLoader _imageLoader;
        private readonly ICommonSettings _commonSettings;
        private readonly Common.Infrastructure.ImageProcessing.IImageComposerStorage _imageComposerStorage;
        private readonly IFileSystem _fileSystemApi;
        /// <summary>
        /// Passed to DBContext as a Lazy, so DBContext decides when it is created; the
        /// CatalogOperationsManager property below is resolved from the container separately.
        /// </summary>
        private readonly Lazy<CatalogOperationsManager> _catalogOperationsManager;

        public LuminarContainer(MainContainer mainContainer,
                                IDispatcher dispatcher,
                                IPluginHelper pluginHelper,
                                IDAMPathsProvider pathsProvider,
                                IRestoreFromBackupDialog autoBackupDialog,
                                IDBUpdateTracker dbUpdateTracker,
                                IDialogCreator dialogCreator,
                                IApplicationInfo applicationInfo,
                                IDAMSettings damSettings,
                                IEventAggregator eventAggregator,
                                Lazy<CatalogOperationsManager> catalogOperationsManager,
                                TaskManager taskManager,
                                GalleryManager galleryManager,
                                DeviceNotificationListener deviceNotificationListener,
                                IWindowBackgroundChanger windowBackgroundChanger,
                                IEventMediatorContainer mediatorContainer,
                                IPreviewLoader previewLoader,
                                IgnorePathsProvider ignorePathsProvider,
                                IExifLoader exifLoader,
                                IImageLoader imageLoader,
                                ICommonSettings commonSettings,
                                IFileSystem fileSystemApi,
                                PriorityQueuedTaskProvider commonPreviewTaskProvider,
                                PriorityQueuedTaskProvider generatingPreviewTaskProvider,
                                Common.Infrastructure.ImageProcessing.IImageComposerStorage imageComposerStorage)
        {
            // Only mainContainer is null-checked; every other argument is stored as given.
            _mainContainer = mainContainer.OrThrowIfNull(nameof(mainContainer));
            _dispatcher = dispatcher;
            _pluginHelper = pluginHelper;
            _pathsProvider = pathsProvider;
            _autoBackupDialog = autoBackupDialog;
            _dbUpdateTracker = dbUpdateTracker;
            _dialogCreator = dialogCreator;
            _applicationInfo = applicationInfo;
            _damSettings = damSettings;
            _eventAggregator = eventAggregator;
            _catalogOperationsManager = catalogOperationsManager;
            _galleryManager = galleryManager;
            _deviceNotificationListener = deviceNotificationListener;
            _windowBackgroundChanger = windowBackgroundChanger;
            _mediatorContainer = mediatorContainer;
            _previewLoader = previewLoader;
            _ignorePathsProvider = ignorePathsProvider;
            _exifLoader = exifLoader;
            _imageLoader = imageLoader;
            _commonSettings = commonSettings;
            _fileSystemApi = fileSystemApi;
            _imageComposerStorage = imageComposerStorage;
            // TaskManager and the two preview task providers are set here, so they exist before
            // InitializeAsync, unlike the other manager properties.
            TaskManager = taskManager;
            CommonPreviewTaskProvider = commonPreviewTaskProvider;
            GeneratingPreviewTaskProvider = generatingPreviewTaskProvider;
        }

        #region Properties

        /// <summary>
        /// Becomes true near the end of InitCatalogAsync, after node init and start-node
        /// navigation.
        /// </summary>
        public bool IsInitCatalog => _isInitCatalog;

        /// <summary>
        /// Resolved from the container in InitializeAsync and cleared in CloseCatalogAsync.
        /// </summary>
        public IOperationManager OperationManager { get; private set; }

        public IDBManager DBManager { get; private set; }

        public IBackupManager BackupManager { get; private set; }

        /// <summary>
        /// ImagesManager, NodeManager, TaskManager, NodeNavigator and SmartSearchManager have
        /// protected setters, so derived classes can assign them; the others can only be set inside
        /// this class.
        /// </summary>
        public IImagesManager ImagesManager { get; protected set; }

        public INodeManager NodeManager { get; protected set; }

        public IPreviewManager PreviewManager { get; private set; }

        public ICacheManager CacheManager { get; private set; }

        public IAdjustmentManager AdjustmentManager { get; private set; }

        public PreviewPredictionService PreviewPredictionService { get; private set; }

        public IRawJpgPairManager RawJpgPairManager { get; private set; }

        public CatalogsHistoryManager CatalogsHistoryManager { get; private set; }

        public IFolderImporter FolderImporter { get; private set; }

        public FileSystemManager FileSystemManager { get; private set; }

        public FileSystemWatcherEventsManager FileSystemWatcherEventsManager { get; private set; }

        public IPathManager PathManager { get; private set; }

        public DAMStorage Storage { get; private set; }

        /// <summary>
        /// Resolved from the container in InitializeAsync and disposed in Dispose.
        /// </summary>
        public IFilePathsModel BlackListManager { get; private set; }

        public CatalogOperationsManager CatalogOperationsManager { get; private set; }

        public ILostEditsManger LostEditsManger { get; private set; }

        /// <summary>
        /// The editor's flip and rotate of an open document: resolved when it is asked for, since
        /// it works over a document, and none is open while the catalogue opens.
        /// </summary>
        public IFlipRotateImageService FlipRotateImageService => IOContainer.Instance.Resolve<IFlipRotateImageService>();

        /// <summary>
        /// The same instance is stopped and then restarted by CloseCatalogAsync, so it carries over
        /// from one catalogue to the next.
        /// </summary>
        public ITaskManager TaskManager { get; protected set; }

        public IImageImportingManager ImageUpdatingManager { get; private set; }

        public ImportManager ImportManager { get; private set; }

        public NodeNavigator NodeNavigator { get; protected set; }

        public VideoAttributesManager VideoAttributesManager { get; private set; }

        public ImportForQuickEditsManager ImportForQuickEditsManager { get; private set; }

        public PriorityQueuedTaskProvider CommonPreviewTaskProvider { get; private set; }

        public PriorityQueuedTaskProvider GeneratingPreviewTaskProvider { get; private set; }

        public GalleryImagesCollection GalleryImagesCollection { get; private set; }

        public ContainerEventManager ContainerEventManager { get; private set; }

        public IDAMCatalogPathsProvider CatalogPathsProvider { get; private set; }

        public PortfolioManager PortfolioManager { get; private set; }

        public ISmartSearchManager SmartSearchManager { get; protected set; }

        /// <summary>
        /// Set from the isCloud argument of InitializeAsync; it selects the cloud variants of the
        /// backup, search, update and navigation managers.
        /// </summary>
        public bool IsCloud => _isCloud;

        #endregion

        #region Init

        /// <summary>
        /// Returns the load result. In plugin mode no file is loaded: DBManagerFake is used and the
        /// default result (true, empty path) comes back unchanged. DBManager and BackupManager are
        /// created before LoadCatalogAsync runs because LoadCatalogAsync uses both of them.
        /// </summary>
        public async Task<OpenCatalogResult> InitializeAsync(string catalogFilePath, IDAMCatalogPathsProvider catalogPathsProvider, bool isCloud)
        {
            _isCloud = isCloud;
            CatalogPathsProvider = catalogPathsProvider;
            // Created first because the images manager, node manager and gallery collection all
            // take it. It is published as a property only at the end.
            ContainerEventManager containerEventManager = new ContainerEventManager(this);
            OpenCatalogResult result = new OpenCatalogResult(true, string.Empty);

            OperationManager = IOContainer.Instance.Resolve<IOperationManager>();
            // Kept in a local and shared by every manager below; it is exposed as Storage only
            // once all of them are built.
            DAMStorage storage = new DAMStorage();
            CatalogsHistoryManager = new CatalogsHistoryManager(_damSettings, _eventAggregator);
            if (!_pluginHelper.IsPluginMode)
            {
                // A cloud catalogue gets no history manager here, so its context receives null in
                // that slot.
                DBContext context = new DBContext(_isCloud, catalogPathsProvider, _pathsProvider, _isCloud ? null : CatalogsHistoryManager, _dialogCreator, _applicationInfo, _catalogOperationsManager, _dbUpdateTracker);
                DBManager = new DBManager(context);
            }
            else
            {
                DBManager = new DBManagerFake();
            }
            // The cloud variant takes neither the app paths provider nor the mediator container.
            BackupManager = !_isCloud ? new BackupManager(DBManager, _pathsProvider, catalogPathsProvider, _fileSystemApi, _mediatorContainer) : new CloudBackupManager(DBManager, catalogPathsProvider, _fileSystemApi);
            // Use Unity to create OperationManager to preserve factory dependencies
            CatalogOperationsManager = IOContainer.Instance.Resolve<CatalogOperationsManager>();

            // Plugin mode skips loading entirely, which leaves the default success result.
            if (!_pluginHelper.IsPluginMode)
            {
                result = (await LoadCatalogAsync(catalogFilePath, _isCloud).FreeContext());
            }

            BlackListManager = IOContainer.Instance.Resolve<IFilePathsModel>();
            FiltersPreviewCollection filtersPreview = IOContainer.Instance.Resolve<FiltersPreviewCollection>();
            // The Chinese version gets no cloud sync service. The portfolio manager and portfolio
            // sync exist only when the catalogue is neither cloud nor Chinese-version.
            _cloudSyncService = _applicationInfo.IsChineseVersion ? null : IOContainer.Instance.Resolve<CloudSyncService>();
            PortfolioManager portfolioManager = !_isCloud && !_applicationInfo.IsChineseVersion ? IOContainer.Instance.Resolve<PortfolioManager>() : null;
            _portfolioSyncService = !_isCloud && !_applicationInfo.IsChineseVersion ? IOContainer.Instance.Resolve<PortfolioSyncService>() : null;

            // These resolves run through the dispatcher. PreviewPredictionService needs the
            // PreviewManager resolved earlier in the same block, so the order inside the block
            // matters.
            _dispatcher.Invoke(() =>
                                   {
                                       PreviewManager = IOContainer.Instance.Resolve<IPreviewManager>();
                                       RawJpgPairManager = IOContainer.Instance.Resolve<IRawJpgPairManager>();
                                       PreviewPredictionService = new PreviewPredictionService(PreviewManager, _galleryManager, TaskManager);
                                       LostEditsManger = IOContainer.Instance.Resolve<ILostEditsManger>();
                                       AdjustmentManager = IOContainer.Instance.Resolve<IAdjustmentManager>();
                                       // Binds the rating, flag, label and trash commands once.
                                       IOContainer.Instance.Resolve<AttributesManager>();
                                       ImportForQuickEditsManager = IOContainer.Instance.Resolve<ImportForQuickEditsManager>();
                                   });

            DAMCacheManager cacheManager = new DAMCacheManager(_pathsProvider, catalogPathsProvider, filtersPreview, _fileSystemApi, _imageComposerStorage);
            IRightPanelNavigationModel rightPanelNavigationModel = IOContainer.Instance.Resolve<IRightPanelNavigationModel>();
            IImageLoader imageLoader = _imageLoader;
            ISmartFilterNameConverter smartFilterNameConverter = IOContainer.Instance.Resolve<ISmartFilterNameConverter>();
            IExifLoader exifLoader = _exifLoader;
            ILicenseChecker licenseChecker = IOContainer.Instance.Resolve<ILicenseChecker>();
            IVideoFilesHelper videoFilesHelper = IOContainer.Instance.Resolve<IVideoFilesHelper>();
            IExtensionsManager extensionsManager = IOContainer.Instance.Resolve<IExtensionsManager>();
            // The cloud variant is built with no arguments. The local one gets the same DBManager
            // and paths provider as the other managers.
            ISmartSearchManager smartSearchManager = !_isCloud ? new SmartSearchManager(_damSettings, _eventAggregator, extensionsManager, catalogPathsProvider, DBManager) : new CloudSmartSearchManager();
            PathManager pathManager = new PathManager(storage, DBManager, _deviceNotificationListener);

            // Create ImagesManager first (needed for both real and plugin modes)
            ImagesManager imagesManager = !_pluginHelper.IsPluginMode 
                ? new ImagesManager(DBManager, storage, containerEventManager, PreviewManager, AdjustmentManager, pathManager, TaskManager, OperationManager, BackupManager, BlackListManager, 
                    catalogPathsProvider, imageLoader, _windowBackgroundChanger, _mediatorContainer, _eventAggregator, _previewLoader, smartSearchManager, _dialogCreator)
                : new ImagesManagerPlugin(DBManager, storage, containerEventManager, PreviewManager, AdjustmentManager, pathManager, TaskManager, OperationManager, BackupManager, BlackListManager, 
                    catalogPathsProvider, imageLoader, _mediatorContainer, _windowBackgroundChanger, _eventAggregator, _previewLoader, smartSearchManager, _dialogCreator);
            
            // Needs imagesManager, so it is built right after it. It feeds both the update manager
            // and the node manager.
            VideoAttributesManager videoAttributesManager = new VideoAttributesManager(videoFilesHelper, DBManager, imagesManager, exifLoader, _mediatorContainer, BlackListManager, _commonSettings);
            // The cloud updating manager wraps only imagesManager and skips the exif, video and
            // search inputs.
            IImageImportingManager imageUpdatingManager = !_isCloud ? new ImageUpdatingManager(DBManager, imagesManager, videoAttributesManager, exifLoader, _mediatorContainer, smartSearchManager, BlackListManager) : new CloudImageUpdatingManager(imagesManager);
            // Along with the DAM storage, it receives a separate LuminarStorage taken from the
            // container.
            ImportManager importManager = new ImportManager(DBManager, storage, IOContainer.Instance.Resolve<Luminar.Core.Storages.LuminarStorage>(), OperationManager, PreviewManager, BlackListManager, imagesManager, BackupManager, _pathsProvider, exifLoader, imageLoader);
            // Both navigator variants take the same arguments; only the class differs.
            NodeNavigator nodeNavigator = _isCloud ? new CloudNodeNavigator(storage, TaskManager, rightPanelNavigationModel, _pluginHelper, imageUpdatingManager) : new NodeNavigator(storage, TaskManager, rightPanelNavigationModel, _pluginHelper, imageUpdatingManager);
            FileSystemManager fileSystemManager = new FileSystemManager(_ignorePathsProvider, TaskManager);
            // Built late because it takes nearly every manager created above, including
            // ImportForQuickEditsManager from the dispatcher block and the possibly-null
            // portfolioManager.
            NodeManager nodeManager = new NodeManager(_mainContainer, _isCloud, containerEventManager, DBManager, storage, fileSystemManager, pathManager,
                TaskManager, BlackListManager, imagesManager, BackupManager, _ignorePathsProvider, importManager, ImportForQuickEditsManager, smartFilterNameConverter,
                _dispatcher, rightPanelNavigationModel, nodeNavigator, _dialogCreator, _mediatorContainer, RawJpgPairManager, imageUpdatingManager, licenseChecker, _eventAggregator,
                _galleryManager, smartSearchManager, portfolioManager, videoAttributesManager, extensionsManager);
            // The folder importer and the watcher-events manager both depend on nodeManager, so
            // they come after it.
            FolderImporter folderImporter = new FolderImporter(nodeManager, imagesManager, imageUpdatingManager, fileSystemManager, storage, TaskManager, _dialogCreator, _eventAggregator);
            FileSystemWatcherEventsManager fileSystemWatcherEventsManager = new FileSystemWatcherEventsManager(fileSystemManager, nodeManager, imagesManager, storage, _ignorePathsProvider);
            GalleryImagesCollection galleryImagesCollection = new GalleryImagesCollection(_mediatorContainer, _galleryManager, containerEventManager);
            // The managers held in locals are published together here. DBManager, BackupManager,
            // CatalogOperationsManager, BlackListManager and the dispatcher-resolved managers were
            // already assigned above.
            SmartSearchManager = smartSearchManager;
            CacheManager = cacheManager;
            GalleryImagesCollection = galleryImagesCollection;
            FolderImporter = folderImporter;
            PathManager = pathManager;
            ImagesManager = imagesManager;
            NodeManager = nodeManager;
            Storage = storage;
            FileSystemManager = fileSystemManager;
            ImageUpdatingManager = imageUpdatingManager;
            ImportManager = importManager;
            NodeNavigator = nodeNavigator;
            VideoAttributesManager = videoAttributesManager;
            FileSystemWatcherEventsManager = fileSystemWatcherEventsManager;
            ContainerEventManager = containerEventManager;
            PortfolioManager = portfolioManager;
            // Adds the current catalogue path to the ignore list; CloseCatalogAsync removes it
            // again.
            _ignorePathsProvider.UpdateIgnorePathsByCatalogPath(catalogPathsProvider.CurrentCatalogFilePath);

            return result;
        }

        /// <summary>
        /// Two cloud flags are used here. The _isCloud field from InitializeAsync chooses between
        /// cloud sync and tutorial images. The isCloud parameter decides start-node navigation and
        /// smart-search start. For example, with _isCloud true and the parameter false on a
        /// non-Chinese build, syncing starts and the start node is still navigated to.
        /// </summary>
        public async Task InitCatalogAsync(bool isNeedNavigateToStartNode = true, bool isCloud = false)
        {
            // Start import before init nodes manager because it tries to get image from db while
            // importing and it is harmful operation over SQLite because reads uncommitted transactions
            FolderImporter?.StartImport();
            // PathManager is initialised before node init, which depends on the paths it tracks.
            PathManager?.Init();
            await NodeManager?.InitNodesAsync(isCloud);
            // A cloud catalogue on the Chinese version falls through to the else branch, so it
            // gets tutorial images instead of syncing.
            if (_isCloud && !_applicationInfo.IsChineseVersion)
            {
                _cloudSyncService?.StartSyncing();
            }
            else
            {
                await AddTutorialImagesAsync();
            }

            if (isNeedNavigateToStartNode && !isCloud)
            {
                // Called without a null check, so InitializeAsync must have set NodeManager first.
                NodeManager.NavigateToStartNode();
            }

            // Set before portfolio sync and smart search start, so IsInitCatalog is already true
            // while they run.
            _isInitCatalog = true;
            // Does nothing when no portfolio sync service was resolved (cloud or Chinese-version).
            StartPortfolioSync();

            if (!isCloud && !_pluginHelper.IsPluginMode)
            {
                // Only a local catalogue outside plugin mode starts smart-search initialisation.
                SmartSearchManager.StartSmartSearchInit();
            }
        }

        /// <summary>
        /// The order matters. Producers of new work stop first, then the task manager stops.
        /// Indexing and database work are awaited before previews are cleared and the undo history
        /// is emptied. The database is closed only after backup and cache cleanup. The task manager
        /// is restarted last so it can run work for the next catalogue.
        /// </summary>
        public async Task CloseCatalogAsync()
        {
            NodeManager?.StopLoadFolders();
            FolderImporter?.StopImport();
            ImageUpdatingManager?.StopUpdate();
            VideoAttributesManager?.StopUpdate();

            TaskManager.Stop();

            await SmartSearchManager?.StopAndWaitIndexationAsync();
            // Pending database operations must finish before preview cleanup and before the
            // context is closed.
            await DBManager.WaitDBOperationsAsync();
            await ClearPreviewsIfNeededAsync(DBManager);
            // Clean Undo/Redo after DBOperations because it may trigger cleaning DB
            OperationManager.Clear();
            FileSystemWatcherEventsManager?.Stop();
            // Backs up resources while the database is still open; CloseDBContext follows later.
            BackupManager.BackupResources();
            Storage?.ClearCache();
            if (_isCloud)
            {
                _cloudSyncService?.StopSyncing();
            }
            DBManager.CloseDBContext();
            CacheManager.Dispose();
            _ignorePathsProvider.RemoveFromIgnorePaths(CatalogPathsProvider.CurrentCatalogFilePath);

            // Undoes the Stop call above so the shared TaskManager can accept work again.
            TaskManager.Restart();
        }

        /// <summary>
        /// The service is null for cloud and Chinese-version containers, which makes this a no-op.
        /// </summary>
        public void StopPortfolioSync()
        {
            _portfolioSyncService?.StopSyncing();
        }

        /// <summary>
        /// Called from InitCatalogAsync and also usable on its own to resume syncing after
        /// StopPortfolioSync.
        /// </summary>
        public void StartPortfolioSync()
        {
            if (!_applicationInfo.IsChineseVersion)
            {
                _portfolioSyncService?.StartSyncing();
            }
        }

        /// <summary>
        /// Can call itself again after a dialog choice, so repeated failures keep showing the
        /// recovery dialog until a load succeeds or the user closes it. An empty path force-exits
        /// the app and returns (false, empty path).
        /// </summary>
        private async Task<OpenCatalogResult> LoadCatalogAsync(string catalogFilePath, bool isCloud)
        {
            OpenCatalogResult result = new OpenCatalogResult(false, string.Empty);

            if (!string.IsNullOrEmpty(catalogFilePath))
            {
                string previewDBPath = PreviewNameGenerator.GetPreviewDbFilePath(catalogFilePath);

                result = await DBManager.LoadCatalogAsync(catalogFilePath, previewDBPath);

                // Any of the three conditions counts as a failure: the database failed to open,
                // the catalogue is not marked opened, or no catalogue path came back.
                if (result.IsDBOpeningFailed || !result.IsCatalogOpened || string.IsNullOrEmpty(result.CatalogPath))
                {
                    // For cloud catalogs, if loading fails, try to cleanup and recreate the directory with empty catalog
                    if (isCloud)
                    {
                        // Cloud catalogues never show the dialog; they get one cleanup-and-retry
                        // instead.
                        result = await HandleCloudCatalogFailureAsync(catalogFilePath);
                    }
                    else
                    {
                        // Receives the path from the failed result, which may be empty.
                        RestoreFromBackupDialogResult dialogResult = await _autoBackupDialog.ShowAutoBackupDialogAsync(result.CatalogPath);

                        switch (dialogResult.Button)
                        {
                            case RestoreFromBackupDialogButton.Browse:
                                // The chosen path is saved as the last catalogue before loading,
                                // so it is kept even if that load fails.
                                SettingsProvider.DAMSettings.LastCatalogPath = dialogResult.CatalogPath;
                                result = await LoadCatalogAsync(dialogResult.CatalogPath, isCloud);

                                break;
                            case RestoreFromBackupDialogButton.Create:
                                // Creates a new catalogue path through a folder dialog and then
                                // loads it like any other path.
                                string newCatalogFilePath = CatalogOperationsManager.CreateCatalogPathUsingDefaultFolderDialog();
                                SettingsProvider.DAMSettings.LastCatalogPath = newCatalogFilePath;
                                result = await LoadCatalogAsync(newCatalogFilePath, isCloud);

                                break;
                            case RestoreFromBackupDialogButton.SelectBackup:
                                string selectedCatalogPreviewDbPath = PreviewNameGenerator.GetPreviewDbFilePath(dialogResult.CatalogPath);

                                // On success, this returns (true, chosen path) without calling
                                // DBManager.LoadCatalogAsync in this call. On failure, it tries to
                                // load the chosen catalogue again.
                                bool restoreResult = await BackupManager.TryRestoreCatalogAsync(dialogResult.CatalogPath, selectedCatalogPreviewDbPath, dialogResult.BackupPath);
                                if (!restoreResult)
                                {
                                    result = await LoadCatalogAsync(dialogResult.CatalogPath, isCloud);
                                    break;
                                }

                                result = new OpenCatalogResult(true, dialogResult.CatalogPath);

                                break;
                            // Close, and any unlisted button, force-exits the app; the failed
                            // result is left as it is.
                            case RestoreFromBackupDialogButton.Close:
                            default:
                                ApplicationHelper.ForceExit();

                                break;
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(result.CatalogPath))
                {
                    // Runs for cloud and local catalogues alike. Only a local catalogue then
                    // records the last path, moves backup storage to the catalogue's folder and,
                    // unless the database was updated this session, backs up the catalogue.
                    BackupManager.BackupResources();
                    if (!isCloud)
                    {
                        SettingsProvider.DAMSettings.LastCatalogPath = result.CatalogPath;
                        BackupManager.UpdateBackupStorage(Path.GetDirectoryName(result.CatalogPath));

                        if (!_dbUpdateTracker.DBUpdatedInCurrentSession)
                        {
                            await BackupManager.BackupCatalogAsync(result.CatalogPath);
                        }
                    }
                    // Runs without waiting, so loading returns before preview cleanup finishes;
                    // CloseCatalogAsync runs the same cleanup and does wait for it.
                    ClearPreviewsIfNeededAsync(DBManager).DontAwait();
                }
            }
            else
            {
                ApplicationHelper.ForceExit();
            }

            return result;
        }

        /// <summary>
        /// Stops and releases only four parts, and does not wait for database work or back anything
        /// up as CloseCatalogAsync does. The null checks let it run even if InitializeAsync never
        /// ran.
        /// </summary>
        public void Dispose()
        {
            TaskManager?.Stop();
            BlackListManager?.Dispose();
            FileSystemWatcherEventsManager?.Stop();
            DBManager?.Dispose();
        }

        /// <summary>
        /// Static and takes the database manager as an argument. Its body does not use it: it only
        /// calls CleanAllPreviewsIfSecondaryDBIsEmpty on a cache manager resolved from the
        /// container at each call.
        /// </summary>
        private static async Task ClearPreviewsIfNeededAsync(IDBManager dBManager)
        {
            // Resolve IPreviewDiskCacheManager from the container to avoid sequence dependency issues
            IPreviewDiskCacheManager previewDiskCacheManager = IOContainer.Instance.Resolve<IPreviewDiskCacheManager>();
            await previewDiskCacheManager.CleanAllPreviewsIfSecondaryDBIsEmpty();
        }

        private async Task AddTutorialImagesAsync()
        {
            // Updates the navigator only when the tutorial import returned items. It passes
            // whether the catalogue was created in this session.
            if ((await NodeManager?.ImportForQuickEditsManager?.AddTutorialImagesAsync(this)).HasItems())
            {
                NodeManager?.NodeNavigator?.UpdateNodeAfterTutorialAdded(DBManager.IsCatalogCreatedInCurrentSession);
            }
        }

        /// <summary>
        /// Handles cloud catalog loading failure by attempting to cleanup and recreate the directory.
        /// </summary>
        private async Task<OpenCatalogResult> HandleCloudCatalogFailureAsync(string catalogFilePath)
        {
            // Deletes the whole folder that holds the catalogue file, with everything in it, and
            // then tries loading once more. If that second load fails without throwing, its failed
            // result is returned with no further retry. Any exception from the delete or the load
            // is logged and turned into (false, empty path).
            try
            {
                // Try to cleanup the directory for the failed cloud catalog
                string catalogDirectory = Path.GetDirectoryName(catalogFilePath);
                if (!string.IsNullOrEmpty(catalogDirectory) && Directory.Exists(catalogDirectory))
                {
                    Directory.Delete(catalogDirectory, true);
                }

                // Retry loading with fresh directory
                string previewDBPath = PreviewNameGenerator.GetPreviewDbFilePath(catalogFilePath);
                return await DBManager.LoadCatalogAsync(catalogFilePath, previewDBPath);
            }
            catch (Exception ex)
            {
                Log.Error($"Failed to handle Cloud catalog loading failure for '{catalogFilePath}'. Directory cleanup and retry operation failed: {ex.Message}");
                return new OpenCatalogResult(false, string.Empty);
            }
        }

        #endregion

        #region PrivateMembers

        /// <summary>
        /// Tells whether is it the cloud container or not.
        /// </summary>
        private bool _isCloud;

        /// <summary>
        /// Null on the Chinese version. It is started only when the container is cloud, and stopped
        /// on close only then.
        /// </summary>
        private CloudSyncService _cloudSyncService;
        /// <summary>
        /// Null for cloud or Chinese-version containers; started and stopped through
        /// StartPortfolioSync and StopPortfolioSync.
        /// </summary>
        private PortfolioSyncService _portfolioSyncService;
        /// <summary>
        /// Backs IsInitCatalog.
        /// </summary>
        private bool _isInitCatalog;

        #endregion
    }
}
