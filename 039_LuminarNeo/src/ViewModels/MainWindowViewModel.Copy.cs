/*
 * Drives the main window through startup once dependencies are available. InitializeAsync picks a
 * catalog path creator based on the migration result and opens the catalog container. It then runs
 * view creation, catalog loading and the licence check in parallel. After that it applies the
 * licence, restores the last session, prepares content and checks display drivers. LoadingFinished
 * is called later, after the splash closes, to show news and onboarding. Once started, the view
 * model follows modal web windows to block manipulation and listens for changes to the dynamic
 * background option.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.DataModels.Migration;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Enums.Migration;
using Common.Infrastructure.Events;
using Common.Infrastructure.Events.WebEvents;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.ViewModels;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Special;
using Common.Settings.Application;
using Common.Settings.Trace;
using Common.Web.Helpers;
using Common.Web.Helpers.Hardware;
using Common.Web.Licensing;
using Luminar.DAM.AppBase.ViewModels;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Logics;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Infrastructure.Common;
using Luminar.DAM.Infrastructure.Interfaces;
using Luminar.UI.Models.Nodes.Managers;
using Luminar.UI.ViewModels.MainContent;
using Luminar.UI.ViewModels.Onboardings;
using Luminar5.Core.Managers.Project;
using Luminar5.Core.Overlays.Serialization;
using Luminar5.Core.Templates.UserTemplates;
using Luminar5.UI.ViewModels;
using Luminar5.UI.Views;
using Prism.Events;
using Unity;
using Unity.Exceptions;

namespace LuminarNeo.ViewModels
{
    public class MainWindowViewModel : MainWindowViewModelBase
    {
        private MainContentViewModel _mainContentViewModel;
        private ITopToolbarViewModel _topToolbarViewModel;
        /// <summary>
        /// True while a modal web window is open; it changes only through the web-window events
        /// subscribed in SubscribeEvents.
        /// </summary>
        private bool _isManipulationBlocked;
        /// <summary>
        /// Seeded from settings at the start of InitializeAsync and later updated by
        /// DynamicBackgroundOptionChangedEvent.
        /// </summary>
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
            UseDynamicBackground = SettingsProvider.DAMSettings.UseDynamicBackground;
            ICatalogPathCreator catalogPathCreator;
            // A successful migration supplies the new catalog path directly. Any other status
            // builds a creator from paths, debug settings and a catalog dialog resolved from the
            // container.
            if (migrationResult.Status == MigrationStatus.MigrationWasSuccess)
            {
                catalogPathCreator = new Luminar4.Core.Migration.MigrationCatalogPathCreator(migrationResult.NewCatalogPath);
            }
            else
            {
                var pathsProvider = unityContainer.Resolve<IDAMPathsProvider>();
                var catalogDialog = unityContainer.Resolve<ICatalogDialog>();
                var debugSettingsProvider = unityContainer.Resolve<IDebugSettingsProvider>();
                catalogPathCreator = new CatalogPathCreator(pathsProvider, debugSettingsProvider, catalogDialog);
            }

            // The launch counter is increased on every start, before the catalog is opened.
            SettingsProvider.DAMSettings.LaunchNumber++;
            var container = await GetContainerAsync(catalogPathCreator).KeepContext();

            unityContainer.Resolve<ITemplatesProvider>().InitAsync().Await();
            container.Current.DBManager.CheckDBReactorExist();

            // The licence task is started first and also passed to WhenAll, so its Result is
            // already complete, and does not block, when it is read below.
            var taskLogin = CheckLicenseAsync();
            var uiDispatcher = unityContainer.Resolve<IDispatcher>();
            // View creation runs on the UI dispatcher while catalog data loads and the licence is
            // checked; all three must finish before the licence is applied.
            await Task.WhenAll(InitViewAsync(unityContainer, uiDispatcher),
                InitDataAsync(unityContainer, container),
                taskLogin).FreeContext();

            // Applying the licence goes through MainContentViewModel, which InitViewAsync created
            // on the UI thread, so it is invoked there too.
            await uiDispatcher.Invoke(async () =>
                await SetFirstViewLicenseAsync(taskLogin.Result).FreeContext());

            // Session settings are restored only when the app arguments do not bring their own.
            if (!MainContentViewModel.ShouldLoadSettingsFromArgs())
            {
                LoadSettings(container);
            }

            await InitContentAsync(unityContainer, container).FreeContext();
            // A mobile current node causes the cloud node to be refreshed.
            UpdateCurrentNode(container);
            CheckDisplayAdapterVersions(unityContainer);
        }

        /// <summary>
        /// Called once loading is done. MainContentViewModel must already exist, because the field
        /// is used here without a null check.
        /// </summary>
        public void LoadingFinished()
        {
            _mainContentViewModel.TryToShowNews();
            ShowOnboarding();
        }

        private async Task InitViewAsync(IUnityContainer unityContainer, IDispatcher uiDispatcher)
        {
            await uiDispatcher.Invoke(async () =>
            {
                MainContentViewModel = unityContainer.Resolve<MainContentViewModel>();
                // MainWindowContent is set only after Init completes, so the view binds to a view
                // model that is already initialised.
                await MainContentViewModel.Init();
                MainWindowContent = new MainContentView { DataContext = MainContentViewModel };
                TopToolbarViewModel = unityContainer.Resolve<ITopToolbarViewModel>();
            }).FreeContext();
        }

        private Task<LicenseTypeEnum> CheckLicenseAsync()
        {
            // The licence checker is resolved from the global IOContainer, not from the Unity
            // container passed to InitializeAsync.
            var licenseChecker = IOContainer.Instance.Resolve<ILicenseChecker>();
            // OnOnlineReCheckFailed is passed as the callback for a failed online re-check; it
            // navigates to the licence prompt.
            var taskLogin = licenseChecker.CheckAsync(OnOnlineReCheckFailed);
            return taskLogin;
        }

        private void OnOnlineReCheckFailed()
        {
            NavigationManager.Instance.NavigateToModuleAsync(NavigationToViewEnum.ViewLicensePrompt).FreeContext();
        }

        private async Task SetFirstViewLicenseAsync(LicenseTypeEnum licenseType)
        {
            await MainContentViewModel.SetFirstViewLicenseAsync(licenseType).KeepContext();
        }

        private async Task InitDataAsync(IUnityContainer unityContainer, MainContainer container)
        {
            // Overlay deserialisation is started and not awaited, so catalog loading does not wait
            // for it.
            unityContainer.Resolve<IOverlaysDeserializer>().DeserializeAsync().DontAwaitLogError();

            // With no current catalog, the data phase does nothing and sends no file count.
            if (container.Current != null)
            {
                await container.Current.InitCatalogAsync();
                var count = container.Current.ImagesManager.GetTotalImagesCount();
                Analytics.Send(AnalyticsEventsEnum.L5FolderFiles, count);
            }
        }

        private void LoadSettings(MainContainer container)
        {
            if (MainContentViewModel != null)
            {
                // The start node is selected before the image and the first view are restored from
                // settings.
                container.Current.NodeManager?.NavigateToStartNode();
                MainContentViewModel.LoadImageFromSettings();
                MainContentViewModel.SetFirstActivatedView();
            }
        }

        private async Task InitContentAsync(IUnityContainer unityContainer, MainContainer container)
        {
            var totalFilesCount = container.Current.ImagesManager.GetTotalImagesCount();
            Analytics.Send(AnalyticsEventsEnum.L5FolderFiles, totalFilesCount);
            // Gallery image loading is signalled only after the parallel data phase has finished.
            unityContainer.Resolve<GalleryManager>().RaiseReadyForImagesLoading();
            await MainContentViewModel.CheckAppArgsAsync().FreeContext();

            PrepareContent();

            // Subscribing happens only here, so web-window or background events raised earlier in
            // startup are not received.
            SubscribeEvents();
            container.IsContainerInit = true;
            SettingsProvider.DAMSettings.IsFirstLaunch = false;
        }

        private void SubscribeEvents()
        {
            var eventAggregator = EventContainer.EventInstance.EventAggregator;
            eventAggregator.GetEvent<ModalWebWindowOpened>()
                .Subscribe(OnWebWindowOpened, ThreadOption.UIThread);
            eventAggregator.GetEvent<ModalWebWindowClosed>()
                .Subscribe(OnWebWindowClosed, ThreadOption.UIThread);
            eventAggregator.GetEvent<DynamicBackgroundOptionChangedEvent>()
                .Subscribe(use => UseDynamicBackground = use, ThreadOption.UIThread);
        }

        private void PrepareContent()
        {
            ShortcutsViewModel.InitShortcuts();
        }

        private void UpdateCurrentNode(MainContainer container)
        {
            var currentNode = container.Current?.NodeManager?.CurrentNode;
            // Only a mobile node triggers the cloud refresh, which is started without being
            // awaited.
            if (currentNode != null && currentNode is LuminarMobileNodeModel)
            {
                container.Cloud?.NodeManager.CurrentNode?.RefreshCurrentNodeAsync();
            }
        }
        
        private void CheckDisplayAdapterVersions(IUnityContainer unityContainer)
        {
            // If the user opted out of driver checks, the hardware query is skipped entirely.
            if (!SettingsProvider.DAMSettings.IsNeverCheckDrivers)
            {
                bool isSupportDisplayAdapters = HardwareHelper.GetIsSupportDisplayAdapters();
                
                if (!isSupportDisplayAdapters)
                {
                    var dialogCreator = unityContainer.Resolve<IDialogCreator>();
                    // The drivers dialog is shown through the UI dispatcher, because this method
                    // may run off the UI thread.
                    unityContainer.Resolve<IDispatcher>().Invoke(dialogCreator.ShowUpdateDriversDialogs);
                }
            }
        }

        private void ShowOnboarding()
        {
            // Onboarding at launch follows whatever the IsFirstLaunch setting holds at this
            // moment.
            MainContentViewModel.IsShowOnboardingInLaunch = SettingsProvider.DAMSettings.IsFirstLaunch;
        }
        
        private void OnWebWindowClosed()
        {
            IsManipulationBlocked = false;
        }

        private void OnWebWindowOpened()
        {
            IsManipulationBlocked = true;
        }
    }
}
