/*
 * Opens, switches and closes catalog containers for the application, keeping one local catalog as
 * Current and an optional per-user cloud catalog. InitManagersAsync must run first, because
 * LoadData resolves the services and builds the preview task manager that every new container
 * receives. Catalog switches go through LoadCatalogAsync, CreateContainer and
 * ChangeCurrentCatalog. License events load the cloud catalog when a user signs in and discard it
 * on logout, and a loaded cloud catalog restarts portfolio sync on the local one. _localContainer,
 * _cloudContainer, Current and _currentUserId are the state these paths share.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Managers;
using Common.Core.Tasks;
using Common.Files;
using Common.ImageProcessing;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common;
using Common.Infrastructure.Common.Errors;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Loggers;
using Common.MVVM.Threads;
using Common.Native.Helpers;
using Common.Settings;
using Common.Settings.Application;
using Common.Sharing;
using Common.UI.Interfaces;
using Common.Web.Licensing;
using Luminar.DAM.Core.Containers.NodeContainers;
using Luminar.DAM.Core.Events;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.Core.Providers;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Infrastructure.Common;
using Luminar.DAM.Infrastructure.Enums;
using Luminar.DAM.Infrastructure.Enums.DatabaseErrors;
using Luminar.DAM.Infrastructure.Events;
using Luminar.DAM.Infrastructure.Interfaces;
using Prism.Events;
using Unity;

namespace Luminar.DAM.Core.Containers;

public class MainContainer
{
    /// <summary>
    /// These limits bound the preview thread split that CalculateThreadsCount works out between the
    /// common and generating queues.
    /// </summary>
    private const int MinTotalPreviewThreads = 3;
    private const int MaxTotalPreviewThreads = 13;
    private const int MinCommonThreadCount = 2;
    private const int MinGeneratingThreadCount = 1;
    private const int AbsoluteMaxGeneratingThreadCount = 6;

    /// <summary>
    /// Captured from settings on the first LoadData only, so the document selected at launch
    /// survives even after LoadCatalogAsync clears the setting.
    /// </summary>
    private string? _launchSelectedDocumentGuid;

    private IFiltersInfo _filtersInfo;
    private INavigationManager _navigationManager;
    private IRightPanelNavigationModel _rightPanelNavigationModel;
    private IPluginHelper _pluginHelper;
    private IArgumentsProvider _argumentsProvider;
    private IDAMPathsProvider _pathsProvider;
    private IRestoreFromBackupDialog _autoBackupDialog;
    private IDBUpdateTracker _dbUpdateTracker;
    private IDialogCreator _dialogCreator;
    private IApplicationInfo _applicationInfo;
    private IDAMSettings _damSettings;
    private IEventAggregator _eventAggregator;
    private IDispatcher _dispatcher;
    private Lazy<CatalogOperationsManager> _catalogOperationsManager;
    private GalleryManager _galleryManager;
    private DeviceNotificationListener _deviceNotificationListener;
    private DevicePowerNotificationListener _devicePowerNotificationListener;
    private IWindowBackgroundChanger _windowBackgroundChanger;
    private IEventMediatorContainer _mediatorContainer;
    private IPreviewLoader _previewLoader;
    private IgnorePathsProvider _ignorePathsProvider;
    private IExifLoader _exifLoader;
    private IImageLoader _imageLoader;
    private ICommonSettings _commonSettings;
    private ILicenseChecker? _licenseChecker;
    private IFileSystem _fileSystemApi;
    private IImageComposerStorage _imageComposerStorage;

    private PriorityQueuedTaskProvider _commonPreviewTaskProvider;
    private PriorityQueuedTaskProvider _generatingPreviewTaskProvider;

    /// <summary>
    /// Assigned by InitTaskManager during LoadData, before any container is created.
    /// </summary>
    private TaskManager _taskManager = null!;
    private LuminarContainer? _localContainer;
    private LuminarContainer? _cloudContainer;
    /// <summary>
    /// Id of the user whose cloud catalog is loaded. LoadCloudCatalogAsync skips the reload while
    /// it matches the signed-in user.
    /// </summary>
    private string? _currentUserId;

    public event Action? CatalogChanged;
    public event Action? CloudCatalogChanged;
    public event Action? CatalogChangingStarted;

    [AllowNull]
    public IInternetConnectionMonitor InternetConnectionMonitor { get; private set; }

    [AllowNull]
    public LuminarContainer Current { get; protected set; }

    public IDAMImageModel? SelectedModel =>
        CurrentNodeContainer?.Storage?.SelectedModel;

    public LuminarContainer? Cloud => _cloudContainer;

    public bool IsContainerInit { get; private set; }

    /// <summary>
    /// Outside plugin mode this gives the container that the current node's event manager points
    /// to, which may not be Current. Any null link in the chain falls back to Current.
    /// </summary>
    public LuminarContainer? CurrentNodeContainer
    {
        get
        {
            if (_pluginHelper.IsPluginMode) return Current;
            return Current?.Storage?.CurrentNode?.ContainerEventManager?.LuminarContainer ?? Current;
        }
    }

    public bool IsCurrentNodeLuminarMobile =>
        CurrentNodeContainer?.NodeManager?.CurrentNode is LuminarMobileNodeModel;

    [InjectionConstructor]
    public MainContainer(ILicenseChecker licenseChecker, IPluginHelper pluginHelper)
    {
        _pluginHelper = pluginHelper.OrThrowIfNull(nameof(pluginHelper));
        _licenseChecker = licenseChecker.OrThrowIfNull(nameof(licenseChecker));
        // The handlers use fields that LoadData fills, so they depend on InitManagersAsync having
        // run.
        _licenseChecker.UserChanged += OnUserChangedAsync;
        _licenseChecker.UserLogOut += OnUserLogOut;
    }

    public async Task InitManagersAsync(ICatalogPathCreator pathCreator)
    {
        LoadData();

        // A catalog path from the command-line arguments, matched by the default database
        // extension, wins. Otherwise pathCreator supplies one.
        var catalogPath =
            _argumentsProvider.GetCatalogPathFromArgs(_pathsProvider.DefaultDbExtension) ??
            await pathCreator.CreateAsync().FreeContext();

        DAMCatalogPathsProvider pathsProvider = _pluginHelper.IsPluginMode
            ? new PluginCatalogPathsProvider(_pathsProvider)
            : new DAMCatalogPathsProvider(_pathsProvider);

        // CreateContainer returns null when the catalog cannot be opened, and ChangeCurrentCatalog
        // then leaves Current null.
        _localContainer = await CreateContainer(catalogPath, pathsProvider);

        ChangeCurrentCatalog();
    }

    public async Task ChangeCatalogAsync(string newCatalogFilePath, bool isCloudCatalog = false)
    {
        CatalogChangingStarted?.Invoke();
        // Sync on the outgoing local container stops before it is closed and replaced.
        _localContainer?.StopPortfolioSync();
        await LoadCatalogAsync(newCatalogFilePath, isCloudCatalog);
        // Current is null here when the new catalog failed to open, so no navigation or
        // initialisation happens.
        if (Current != null)
        {
            await Current.InitCatalogAsync().FreeContext();

            NavigateToGallery();
            // Web page nodes load in the background, and errors are only logged.
            Current.NodeManager?.InitWebPagesNodeAsync().DontAwaitLogError();

            EventContainer.EventInstance.EventAggregator.GetEvent<HideProgress>().Publish();
        }
    }

    public async Task CloseCurrentCatalogAsync()
    {
        CatalogChangingStarted?.Invoke();
        _localContainer?.StopPortfolioSync();
        if (Current != null)
        {
            await Current.CloseCatalogAsync().FreeContext();
            // Both references are cleared only when a catalog was open. The cloud container is
            // left as it is.
            _localContainer = null;
            Current = null;
        }
    }

    public async Task LoadCloudCatalogAsync()
    {
        string? userId = _licenseChecker?.GetUserId();

        // Loading happens only for a signed-in user whose catalog is not loaded yet, and never in
        // plugin mode.
        if (!string.IsNullOrEmpty(userId) && _currentUserId != userId && !_pluginHelper.IsPluginMode)
        {
            if (Cloud != null)
            {
                await Cloud.CloseCatalogAsync();
            }

            CloudCatalogPathsProvider pathsProvider = new CloudCatalogPathsProvider(_pathsProvider);
            string catalogCloudPath = pathsProvider.GetCloudCatalogFilePath(userId, _pathsProvider);

            // If the catalog fails to open, _currentUserId is not updated, so the next call for
            // the same user tries again.
            _cloudContainer = await CreateContainer(catalogCloudPath, pathsProvider, true);
            if (_cloudContainer != null)
            {
                _currentUserId = userId;
                await _cloudContainer.InitCatalogAsync(isCloud: true).FreeContext();

                // The node that settings last recorded is restored only after the catalog is
                // initialised.
                _cloudContainer.NodeManager.NodeNavigator
                    .SetCurrentNodeFromSettings();

                CloudCatalogChanged?.Invoke();
                RefreshLocalAfterCloudCatalogLoaded();
            }
        }
    }

    public void ContainerInitializeCompleted()
    {
        IsContainerInit = true;
        // Started without awaiting, and errors are only logged.
        UpdateCurrentNodeAsync().DontAwaitLogError();
    }

    private void ChangeCurrentCatalog()
    {
        if (_localContainer != null)
        {
            Current = _localContainer;
            // The disk preview cache is cleaned against the new catalog's database before
            // CatalogChanged listeners react.
            Current.PreviewManager.CleanDiskCache(Current.DBManager);
            CatalogChanged?.Invoke();
        }
        else
        {
            Current = null!;
        }
    }

    private async Task<LuminarContainer?> CreateContainer(string catalogFilePath,
        IDAMCatalogPathsProvider pathProvider, bool isCloud = false)
    {
        var container = new LuminarContainer(this, _dispatcher, _pluginHelper, _pathsProvider, _autoBackupDialog,
            _dbUpdateTracker, _dialogCreator, _applicationInfo, _damSettings, _eventAggregator,
            _catalogOperationsManager, _taskManager, _galleryManager, _deviceNotificationListener,
            _windowBackgroundChanger, _mediatorContainer, _previewLoader, _ignorePathsProvider, _exifLoader,
            _imageLoader, _commonSettings, _fileSystemApi, _commonPreviewTaskProvider, _generatingPreviewTaskProvider,
            _imageComposerStorage);
        // The container receives the services resolved in LoadData, so it needs LoadData to have
        // run first.
        var status = await container.InitializeAsync(catalogFilePath, pathProvider, isCloud);

        if (!status.IsCatalogOpened)
        {
            // A container that failed to open is closed in the background and dropped. Callers see
            // null.
            container.CloseCatalogAsync().DontAwaitLogError();
            container = null;
        }

        return container;
    }

    private void LoadData()
    {
        // Once set, the launch GUID is kept even if LoadData runs again.
        if (string.IsNullOrEmpty(_launchSelectedDocumentGuid))
        {
            _launchSelectedDocumentGuid = SettingsProvider.DAMSettings?.SelectedDocumentGuid;
        }

        _dispatcher = IOContainer.Instance.Resolve<IDispatcher>();
        _eventAggregator = IOContainer.Instance.Resolve<IEventAggregator>();
        _navigationManager = IOContainer.Instance.Resolve<INavigationManager>();
        _rightPanelNavigationModel = IOContainer.Instance.Resolve<IRightPanelNavigationModel>();
        _commonSettings = IOContainer.Instance.Resolve<ICommonSettings>();
        _catalogOperationsManager = IOContainer.Instance.Resolve<Lazy<CatalogOperationsManager>>();
        _galleryManager = IOContainer.Instance.Resolve<GalleryManager>();
        _deviceNotificationListener = IOContainer.Instance.Resolve<DeviceNotificationListener>();
        _devicePowerNotificationListener = IOContainer.Instance.Resolve<DevicePowerNotificationListener>();
        _fileSystemApi = IOContainer.Instance.Resolve<IFileSystem>();
        _imageComposerStorage = IOContainer.Instance.Resolve<IImageComposerStorage>();

        _argumentsProvider = IOContainer.Instance.Resolve<IArgumentsProvider>();
        _pathsProvider = IOContainer.Instance.Resolve<IDAMPathsProvider>();
        _autoBackupDialog = IOContainer.Instance.Resolve<IRestoreFromBackupDialog>();
        _dbUpdateTracker = IOContainer.Instance.Resolve<IDBUpdateTracker>();
        _dialogCreator = IOContainer.Instance.Resolve<IDialogCreator>();
        _applicationInfo = IOContainer.Instance.Resolve<IApplicationInfo>();
        _damSettings = IOContainer.Instance.Resolve<IDAMSettings>();
        _filtersInfo = IOContainer.Instance.Resolve<IFiltersInfo>();

        _windowBackgroundChanger = IOContainer.Instance.Resolve<IWindowBackgroundChanger>();
        _mediatorContainer = IOContainer.Instance.Resolve<IEventMediatorContainer>();

        _previewLoader = IOContainer.Instance.Resolve<IPreviewLoader>();
        _ignorePathsProvider = IOContainer.Instance.Resolve<IgnorePathsProvider>();

        _exifLoader = IOContainer.Instance.Resolve<IExifLoader>();
        _imageLoader = IOContainer.Instance.Resolve<IImageLoader>();

        // Skipped when the filters service did not resolve.
        _filtersInfo?.Load();

        // Must come after _damSettings is resolved, because the thread split reads its preview
        // thread setting.
        InitTaskManager();

        InternetConnectionMonitor = IOContainer.Instance.Resolve<IInternetConnectionMonitor>();
        InternetConnectionMonitor.Start(_applicationInfo.IsChineseVersion);

        // The connection monitor is stopped and restarted as the system sleeps and wakes.
        _devicePowerNotificationListener.SystemStatusChanged += OnSystemStatusChanged;
    }

    private void InitTaskManager()
    {
        var taskManager = new TaskManager();

        // Example: 8 CPUs with the setting at 0 give 4 total threads, split 2 common and 2
        // generating.
        int cpuCount = Environment.ProcessorCount;
        int totalPreviewThreads = _damSettings.PreviewQueueThreadsCount;

        var (commonThreadCount, generatingThreadCount) = CalculateThreadsCount(cpuCount, totalPreviewThreads);

        // Each provider gets one queue per SubPriorityEnum value.
        var priorityCount = EnumHelper<SubPriorityEnum>.GetValues().Count();

        _commonPreviewTaskProvider = new PriorityQueuedTaskProvider(priorityCount);
        _generatingPreviewTaskProvider = new PriorityQueuedTaskProvider(priorityCount);
        taskManager.RegisterTaskProvider(_commonPreviewTaskProvider, commonThreadCount);
        taskManager.RegisterTaskProvider(_generatingPreviewTaskProvider, generatingThreadCount);

        _taskManager = taskManager;
    }

    private async Task LoadCatalogAsync(string catalogFilePath, bool isCloudCatalog)
    {
        try
        {
            if (Current != null)
            {
                await Current.CloseCatalogAsync();
            }

            // The container is stored in _localContainer whether or not it is a cloud catalog. The
            // flag only decides if LocalCatalogPath is updated.
            SettingsProvider.DAMSettings.LastCatalogPath = catalogFilePath;
            if (!isCloudCatalog)
            {
                SettingsProvider.DAMSettings.LocalCatalogPath = catalogFilePath;
            }

            // The stored node and document selections belong to the old catalog, so they are
            // reset.
            SettingsProvider.DAMSettings.SelectedNodeId = string.Empty;
            SettingsProvider.DAMSettings.SelectedDocumentGuid = string.Empty;

            DAMCatalogPathsProvider pathsProvider = _pluginHelper.IsPluginMode
                ? new PluginCatalogPathsProvider(_pathsProvider)
                : new DAMCatalogPathsProvider(_pathsProvider);

            LuminarContainer? container =
                await CreateContainer(catalogFilePath, pathsProvider, isCloudCatalog).FreeContext();

            _localContainer = container;

            ChangeCurrentCatalog();
        }
        catch (Exception e)
        {
            // A failure is only logged. If it came after the old catalog closed, Current still
            // refers to that closed container.
            Log.Error(e);
        }
    }

    private void NavigateToGallery()
    {
        _rightPanelNavigationModel.SetView(NavigationToViewRightPanelEnum.Catalog);
        _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.Gallery);
    }

    private void OnUserChangedAsync(string? userName)
    {
        try
        {
            // Cloud catalogs are never loaded in the Chinese version.
            if (_applicationInfo.IsChineseVersion == false)
            {
                // Started without awaiting. This catch only sees exceptions thrown before the task
                // is returned, not failures inside the loading task.
                LoadCloudCatalogAsync().DontAwait();
            }
        }
        catch (Exception ex)
        {
            Log.Error("Error when load space catalog", ex);
        }
    }

    private void RefreshLocalAfterCloudCatalogLoaded()
    {
        // Sync starts only on a local catalog that is already initialised. A catalog opened later
        // does not get it from this call.
        if (_localContainer?.IsInitCatalog == true)
        {
            _localContainer.StartPortfolioSync();
        }
    }

    private void OnUserLogOut()
    {
        // Closing is started without waiting. The fields are cleared at once, so the next sign-in
        // loads a cloud catalog for any user.
        _cloudContainer?.CloseCatalogAsync().FreeContext();
        CleanCloudContainer();
        _localContainer?.StopPortfolioSync();
    }

    internal void CleanCloudContainer()
    {
        _cloudContainer = null;
        _currentUserId = null;
    }

    private (int CommonThreadCount, int GeneratingThreadCount) CalculateThreadsCount(int cpuCount, int totalPreviewThreads)
    {
        // A setting of zero or less defaults to half the CPUs, or 1 on a single-CPU machine. The
        // result is then clamped to 3..13.
        if (totalPreviewThreads <= 0)
        {
            totalPreviewThreads = cpuCount > 1 ? cpuCount / 2 : 1;
        }
        if (totalPreviewThreads < MinTotalPreviewThreads)
        {
            totalPreviewThreads = MinTotalPreviewThreads;
        }
        if (totalPreviewThreads > MaxTotalPreviewThreads)
        {
            totalPreviewThreads = MaxTotalPreviewThreads;
        }
        // The generating cap grows with CPU count: 1 up to 4 CPUs, 2 up to 8, 4 up to 16, 6 beyond
        // that.
        int maxGeneratingBasedOnCpu = cpuCount <= 8
            ? (cpuCount <= 4 ? MinGeneratingThreadCount : 2)
            : (cpuCount <= 16 ? 4 : AbsoluteMaxGeneratingThreadCount);
        int maxGenerating = maxGeneratingBasedOnCpu > AbsoluteMaxGeneratingThreadCount 
            ? AbsoluteMaxGeneratingThreadCount 
            : maxGeneratingBasedOnCpu;
        // Example: 16 CPUs with a setting of 20 gives a total of 13, so generating is 13/3+1 = 5,
        // capped to 4. Common is 13-2 = 11.
        int generatingThreadCount = totalPreviewThreads / 3 + 1;
        if (generatingThreadCount < MinGeneratingThreadCount)
        {
            generatingThreadCount = MinGeneratingThreadCount;
        }
        if (generatingThreadCount > maxGenerating)
        {
            generatingThreadCount = maxGenerating;
        }
        // Common keeps the total minus two, whatever the generating count is. Only when that falls
        // below two are the threads shared out again.
        int commonThreadCount = totalPreviewThreads - MinCommonThreadCount;
        // Example: 4 CPUs give a total of 3, so common 1 is raised to 2 and generating becomes 3-2
        // = 1.
        if (commonThreadCount < MinCommonThreadCount)
        {
            commonThreadCount = MinCommonThreadCount;
            generatingThreadCount = totalPreviewThreads - commonThreadCount;
            if (generatingThreadCount < MinGeneratingThreadCount)
            {
                generatingThreadCount = MinGeneratingThreadCount;
            }
            if (generatingThreadCount > maxGenerating)
            {
                generatingThreadCount = maxGenerating;
            }
            if (commonThreadCount + generatingThreadCount > totalPreviewThreads)
            {
                commonThreadCount = totalPreviewThreads - generatingThreadCount;
            }
        }
        // Whatever path ran above, each queue ends with at least one thread.
        if (commonThreadCount < 1)
        {
            commonThreadCount = 1;
        }
        if (generatingThreadCount < MinGeneratingThreadCount)
        {
            generatingThreadCount = MinGeneratingThreadCount;
        }

        return (commonThreadCount, generatingThreadCount);
    }

    private async Task UpdateCurrentNodeAsync()
    {
        // The yield returns control to the caller before the current node is inspected.
        await Task.Yield();

        var currentNode = Current?.NodeManager?.CurrentNode;

        // While the Luminar Mobile node is current, its content lives in the cloud catalog, so the
        // cloud container's node is the one refreshed.
        if (currentNode is LuminarMobileNodeModel)
        {
            Cloud?.NodeManager.CurrentNode?.RefreshCurrentNodeAsync();
        }
        else if (!string.IsNullOrEmpty(_launchSelectedDocumentGuid))
        {
            var selectedModelGuid = Current?.Storage?.SelectedModel?.Guid;
            // The launch document goes back into settings only when it is not already selected,
            // and the node refresh then picks it up.
            if (selectedModelGuid != _launchSelectedDocumentGuid)
            {
                SettingsProvider.DAMSettings.SelectedDocumentGuid = _launchSelectedDocumentGuid;
                Current?.NodeManager.CurrentNode?.RefreshCurrentNodeAsync();
            }
        }
    }

    private void OnSystemStatusChanged(bool isAwake)
    {
        // The monitor starts with the same Chinese-version flag that LoadData uses.
        if (isAwake)
        {
            InternetConnectionMonitor.Start(_applicationInfo.IsChineseVersion);
        }
        else
        {
            InternetConnectionMonitor.Stop();
        }
    }
}
