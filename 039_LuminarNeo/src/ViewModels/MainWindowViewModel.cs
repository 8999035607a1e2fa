/*
 * Builds the main window's content during startup. InitializeAsync chooses how the catalog path is
 * found from the migration result and opens the catalog container. It then runs three tasks at
 * once: it builds the view on the UI dispatcher, loads the catalog data and checks the licence.
 * Once the licence result has chosen the first view, FinishStartAsync restores settings, processes
 * command-line arguments, subscribes to events and offers the driver dialog. IsManipulationBlocked
 * is shared state that licence lock changes and modal web windows both drive. After the splash
 * closes, the application calls LoadingFinished and SendTechStartupAnalytics.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Errors;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.DataModels.Migration;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Enums.Analytics;
using Common.Infrastructure.Enums.Migration;
using Common.Infrastructure.Events;
using Common.Infrastructure.Events.LicenseEvents;
using Common.Infrastructure.Events.WebEvents;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.ViewModels;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Special;
using Common.Settings;
using Common.Web.Helpers;
using Common.Web.Helpers.Hardware;
using Common.Web.Licensing;
using Luminar.DAM.AppBase.Models;
using Luminar.DAM.AppBase.ViewModels;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Logics;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Infrastructure.Interfaces;
using Luminar4.Core.Migration;
using Luminar5.Core.Overlays.Serialization;
using Luminar5.Core.Templates.UserTemplates;
using Luminar5.UI.ViewModels;
using Luminar5.UI.Views;
using Prism.Events;
using Unity;

namespace LuminarNeo.ViewModels;

public class MainWindowViewModel : MainWindowViewModelBase
{
    private MainContentViewModel _mainContentViewModel;
    private ITopToolbarViewModel _topToolbarViewModel;
    /// <summary>
    /// When true, the main content takes no input; licence lock events and modal web windows set
    /// it.
    /// </summary>
    private bool _isManipulationBlocked;
    private bool _useDynamicBackground;

    public MainContentViewModel MainContentViewModel
    {
        get => _mainContentViewModel;
        set => SetProperty(ref _mainContentViewModel, value);
    }

    public ITopToolbarViewModel TopToolbarViewModel
    {
        get => _topToolbarViewModel;
        set => SetProperty(ref _topToolbarViewModel, value);
    }

    public bool IsManipulationBlocked
    {
        get => _isManipulationBlocked;
        set => SetProperty(ref _isManipulationBlocked, value);
    }

    public bool UseDynamicBackground
    {
        get => _useDynamicBackground;
        set => SetProperty(ref _useDynamicBackground, value);
    }

    public override async Task InitializeAsync(MigrationResult migrationResult, IUnityContainer unityContainer)
    {
        // The program starts held by the licence: only the licence screens take input until the
        // licence lets it be used (ShowActivationViewAsync, SetFirstActivatedView).
        EventContainer.EventInstance.EventAggregator.GetEvent<LicenseLockChanged>().Subscribe(OnLicenseLockChanged, ThreadOption.UIThread, true);
        IOContainer.Instance.Resolve<ILicenseChecker>().LockNavigation();

        UseDynamicBackground = SettingsProvider.DAMSettings.UseDynamicBackground;
        ICatalogPathCreator catalogPathCreator;

        // A catalog that migration has just created is opened at its known path; otherwise the
        // creator gets the paths provider, debug settings, catalog dialog and app info to find the
        // path.
        if (migrationResult.Status == MigrationStatus.NewCatalogCreated)
        {
            catalogPathCreator = new MigrationCatalogPathCreator(migrationResult.NewCatalogPath);
        }
        else
        {
            var pathsProvider = unityContainer.Resolve<IDAMPathsProvider>();
            var catalogDialog = unityContainer.Resolve<ICatalogDialog>();
            var debugSettingsProvider = unityContainer.Resolve<Common.Settings.Trace.IDebugSettingsProvider>();
            var appInfo = unityContainer.Resolve<IApplicationInfo>();

            catalogPathCreator = new CatalogPathCreator(pathsProvider, debugSettingsProvider, catalogDialog, appInfo);
        }

        // Counts every start that reaches this point, before the catalog is opened.
        SettingsProvider.DAMSettings.LaunchNumber++;

        var container = await GetContainerAsync(catalogPathCreator).KeepContext();
        var templateProvider = unityContainer.Resolve<ITemplatesProvider>();

        templateProvider.InitAsync().Await();

        container.Current.DBManager.CheckDBReactorExist();

        // Started without being awaited, so the licence check runs alongside the view and data
        // setup below.
        var taskLogin = CheckLicenseAsync();
        var uiDispatcher = unityContainer.Resolve<IDispatcher>();

        // All three must finish; if any of them faults, WhenAll faults and InitializeAsync throws
        // before the first view is chosen.
        await Task.WhenAll(InitViewAsync(unityContainer, uiDispatcher),
            InitDataAsync(unityContainer, container),
            taskLogin).FreeContext();

        // taskLogin has already completed by this point, so awaiting it yields the licence type at
        // once; licenseTask completes when the first view has been set on the UI thread.
        var licenseTask = uiDispatcher.Invoke(async () =>
        {
            await SetFirstViewLicenseAsync(await taskLogin).FreeContext();
        });

        // Behind a licence screen the rest of the start waits until the licence lets the program be
        // used: no image is reopened or opened from the command line before then.
        var startTask = FinishStartAsync(licenseTask, unityContainer, container);
        // If the licence step finished at once, the rest of startup is awaited so the caller sees
        // its completion and errors; otherwise it runs in the background with errors only logged,
        // and InitializeAsync returns while the licence screen waits.
        if (licenseTask.IsCompleted)
            await startTask.FreeContext();
        else
            startTask.DontAwaitLogError();
    }

    private async Task FinishStartAsync(Task licenseTask, IUnityContainer unityContainer, MainContainer container)
    {
        await licenseTask.FreeContext();

        // The start node, last image and first view are restored only when the command-line
        // arguments will not supply the settings.
        if (!MainContentViewModel.ShouldLoadSettingsFromArgs())
            LoadSettings(container);

        await InitContentAsync(unityContainer, container).FreeContext();
        CheckDisplayAdapterVersions(unityContainer);
    }

    #region PrivateMethods

    private async Task InitViewAsync(IUnityContainer unityContainer, IDispatcher uiDispatcher)
    {
        // Runs on the UI thread because it creates a view; the view is built only after Init
        // completes, so it binds to a view model that is already initialised.
        await uiDispatcher.Invoke(async () =>
        {
            MainContentViewModel = unityContainer.Resolve<MainContentViewModel>();
            await MainContentViewModel.Init();

            MainWindowContent = new MainContentView { DataContext = MainContentViewModel };
            TopToolbarViewModel = unityContainer.Resolve<ITopToolbarViewModel>();
        }).FreeContext();
    }

    private Task<LicenseTypeEnum> CheckLicenseAsync()
    {
        var licenseChecker = IOContainer.Instance.Resolve<ILicenseChecker>();

        // If the online re-check later fails, OnOnlineReCheckFailed opens the account view in
        // offline mode.
        return licenseChecker.CheckAsync(OnOnlineReCheckFailed);
    }

    private void OnOnlineReCheckFailed()
    {
        AccountNavigationManager.Instance.NavigateToAccountViewAsync(NavigationToAccountViewEnum.OfflineMode).FreeContext();
    }

    private async Task SetFirstViewLicenseAsync(LicenseTypeEnum licenseType)
    {
        await MainContentViewModel.SetFirstViewLicenseAsync(licenseType).KeepContext();
    }

    private async Task InitDataAsync(IUnityContainer unityContainer, MainContainer container)
    {
        // Overlay deserialization is started but not awaited, and its errors are only logged.
        unityContainer.Resolve<IOverlaysDeserializer>().DeserializeAsync().DontAwaitLogError();

        // With no current catalog, the catalog init and the photo-count analytics are skipped.
        if (container.Current != null)
        {
            await container.Current.InitCatalogAsync();

            var totalCount = container.Current.ImagesManager.GetTotalImagesCount();
            Analytics.Send(AnalyticsEventsEnum.DAM_TotalPhotosCount, totalCount);
        }
    }

    private void LoadSettings(MainContainer container)
    {
        if (MainContentViewModel != null)
        {
            // If NodeManager is null, the start-node step is skipped and the image and view are
            // still restored.
            container.Current.NodeManager?.NavigateToStartNode();
            MainContentViewModel.LoadImageFromSettings();
            MainContentViewModel.SetFirstActivatedView();
        }
    }

    private async Task InitContentAsync(IUnityContainer unityContainer, MainContainer container)
    {
        var totalCount = container.Current.ImagesManager.GetTotalImagesCount();
        Analytics.Send(AnalyticsEventsEnum.DAM_TotalPhotosCount, totalCount);
        var galleryManager = unityContainer.Resolve<GalleryManager>();
        // The gallery is told it may load images before the command-line arguments are checked.
        galleryManager.RaiseReadyForImagesLoading();

        await MainContentViewModel.CheckAppArgsAsync().FreeContext();
        PrepareContent();
        SubscribeEvents();

        // These run last, so if any earlier step throws, IsFirstLaunch stays true and the next
        // start counts as a first launch again.
        container.ContainerInitializeCompleted();
        SettingsProvider.DAMSettings.IsFirstLaunch = false;
    }

    private void SubscribeEvents()
    {
        var eventAggregator = EventContainer.EventInstance.EventAggregator;

        // Opening a modal web window always blocks input; closing it restores the licence lock
        // state instead of simply unblocking.
        eventAggregator.GetEvent<ModalWebWindowOpened>().Subscribe(OnWebWindowOpened, ThreadOption.UIThread);
        eventAggregator.GetEvent<ModalWebWindowClosed>().Subscribe(OnWebWindowClosed, ThreadOption.UIThread);
        eventAggregator.GetEvent<DynamicBackgroundOptionChangedEvent>().Subscribe(use => UseDynamicBackground = use, ThreadOption.UIThread);
    }

    private void PrepareContent()
    {
        ShortcutsViewModel.InitShortcuts();
    }

    private void CheckDisplayAdapterVersions(IUnityContainer unityContainer)
    {
        // The driver dialog appears only if the user has not opted out and the display adapters
        // are reported unsupported; it goes through the UI dispatcher because the caller may not
        // be on the UI thread.
        if (SettingsProvider.DAMSettings.IsNeverCheckDrivers == false && HardwareHelper.GetIsSupportDisplayAdapters() == false)
        {
            var dialogCreator = unityContainer.Resolve<IDialogCreator>();
            unityContainer.Resolve<IDispatcher>().Invoke(() => dialogCreator.ShowUpdateDriversDialogs());
        }
    }

    public void SendTechStartupAnalytics(double startupSeconds, System.Version appVersion, Common.Infrastructure.Interfaces.IHardwareConfiguration hardwareConfiguration)
    {
        // Returns before any work when installer settings disable analytics.
        if (IOContainer.Instance.Resolve<IInstallerSettings>().IsAnalyticsDisabled)
            return;

        // Runs off the calling thread; failures are only logged.
        Task.Run(async () =>
        {
            // With no catalog, all four counts stay 0.
            var imageManager = Container?.Current?.ImagesManager;

            var currentFrameworkVersions = AppInitializerModel.GetFrameworkVersions();
            var savedFrameworkVersions = SettingsProvider.DAMSettings.FrameworkVersions;
            var currentHardwareConfig = hardwareConfiguration;
            var hardwareConfigService = IOContainer.Instance.Resolve<Common.Infrastructure.Interfaces.IHardwareConfiguration>();

            var imagesCount = 0;
            var statesCount = 0;
            var resourcesCount = 0;
            var refFoldersCount = 0;

            if (imageManager != null)
            {
                imagesCount = imageManager.GetTotalImagesCount();
                statesCount = await imageManager.GetTotalStatesCountAsync();
                resourcesCount = await imageManager.GetTotalResourcesCountAsync();
                refFoldersCount = imageManager.GetTotalRefFoldersCount();
            }

            // If the stored value is missing or cannot be parsed, lastAnalyticsVersion stays null,
            // so the version check below fails and the data is sent.
            System.Version.TryParse(CommonSettings.Instance.LastTechnicalAnalytics, out var lastAnalyticsVersion);

            // Nothing is sent unless the hardware, the framework versions or the app version
            // changed since the last successful send; for example, the same hardware and
            // frameworks after an upgrade still send.
            if (
                !hardwareConfigService.CheckIfConfigurationChanged(currentHardwareConfig) &&
                savedFrameworkVersions.SequenceEqual(currentFrameworkVersions) &&
                appVersion == lastAnalyticsVersion)
                return;

            var onOpenData = (
                StartupSeconds: startupSeconds,
                FrameworkVersions: currentFrameworkVersions,
                ImagesCount: imagesCount,
                StatesCount: statesCount,
                ResourcesCount: resourcesCount,
                RefFoldersCount: refFoldersCount);

            // The stored values are updated only when the send succeeds, so a failed send is tried
            // again on the next start.
            if (await Analytics.SendTechnicalAsync(TechnicalAnalyticsName.OnOpen, onOpenData))
            {
                SettingsProvider.DAMSettings.FrameworkVersions = currentFrameworkVersions;
                CommonSettings.Instance.LastTechnicalAnalytics = appVersion.ToString();
            }
        }).DontAwaitLogError();
    }

    public void LoadingFinished()
    {
        _mainContentViewModel.TryToShowNews();
        _mainContentViewModel.TryToShowDynamicBanner();
        ShowOnboarding();
    }

    private void ShowOnboarding()
    {
        // Onboarding is shown only when the settings still mark this run as the first launch.
        MainContentViewModel.IsShowOnboardingInLaunch = SettingsProvider.DAMSettings.IsFirstLaunch;
    }

    private void OnWebWindowClosed()
    {
        // Restores the licence's own lock state rather than clearing the block, so a licence lock
        // stays in force after the web window closes.
        IsManipulationBlocked = NavigationManager.Instance.IsLockedByLicense;
    }

    private void OnLicenseLockChanged(bool isLocked)
    {
        IsManipulationBlocked = isLocked;
    }

    private void OnWebWindowOpened()
    {
        IsManipulationBlocked = true;
    }

    #endregion
}
