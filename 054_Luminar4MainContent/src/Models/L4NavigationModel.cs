/*
 * Coordinates top-level navigation between modules, license checks at startup and application
 * shutdown. The constructor builds a web helper whose callbacks lead back into UpdateActivation
 * and OnClosePopup. Init then subscribes to navigation, purchase, news and export events and takes
 * over the shared close command. A module navigation event is handled on the UI dispatcher in a
 * fixed order: get the target view from the factory, notify the outgoing view model, notify the
 * incoming one with the current image document, store it, raise CurrentViewChanged, update panel
 * visibility and the editing flag, and save the mode. ShowActivationViewAsync waits on _tcs until
 * SetFirstActivatedView completes it, so startup waits until login or activation is done.
 */
using Common.Core.Interfaces;
using Common.Core.Interfaces.Commands;
using Common.FileSaveDialog.ViewModels;
using Common.FileSaveDialog.Views;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.ExportEvents;
using Common.Infrastructure.Events.LicenseEvents;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Events.WebEvents;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Migration;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Interfaces.Presets;
using Common.Infrastructure.Logics;
using static Common.Infrastructure.Logics.EventContainer;
using Common.Infrastructure.Logics.Presets;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Services;
using Common.Localizer.Helpers;
using Common.MVVM.Helper;
using Common.Plugin;
using Common.Settings;
using Common.Web.Enums;
using Common.Web.Helpers;
using Common.Web.Licensing;
using Luminar.Core.Containers;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Documents;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Interfaces.Storage;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Core.Storages;
using Luminar.DAM.Infrastructure.Interfaces;
using Luminar.WebView.Helpers;
using Luminar4.MainContent.Models.Factories;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;

namespace Luminar4.MainContent.Models
{
    public class L4NavigationModel : INavigationModel
    {
        private readonly IImageReaderWrapper _imageReader;
        private readonly IEventAggregator _eventAggregator;
        private readonly WebHelper _webHelper;
        /// <summary>
        /// The view whose DataContext last received a navigate-to call. It decides whether leaving
        /// uses the async or the sync notification, and it receives OnNavigateFrom on the next
        /// navigation.
        /// </summary>
        private FrameworkElement _currentView;
        /// <summary>
        /// The last left-panel view model that was raised. It is compared by reference, so the
        /// change event fires only when the instance differs.
        /// </summary>
        private object _currentLeftPanelViewModel;
        private readonly IDispatcher _dispatcher;
        private readonly DAMContainer _container;
        private readonly L4NavigationFactory _navigationFactory;
        private readonly IMigrator _migrator;
        private IDAMPanelsVisibilityManager _panelsVisibilityManager;
        private readonly EvderiaAPIHelper _evderiaAPIHelper;
        /// <summary>
        /// Set by CloseApp so its cleanup runs once. It is never reset, and Close neither sets nor
        /// checks it.
        /// </summary>
        private bool _isAppClosing;
        /// <summary>
        /// Created only when the license is not Activated and completed by SetFirstActivatedView.
        /// While it is still null, the null-conditional call there does nothing.
        /// </summary>
        private TaskCompletionSource<bool> _tcs;

        /// <summary>
        /// Stores the dependencies and takes the event aggregator from the shared EventInstance
        /// rather than from a parameter. Event handlers are attached only when Init runs, as the
        /// last step.
        /// </summary>
        public L4NavigationModel(IImageReaderWrapper imageReader,
            DAMContainer container,
            NodeManager nodeManager,
            DAMStorage storage,
            IDAMPathsProvider pathsProvider,
            IHardwareHelper hardwareHelper,
            L4NavigationFactory navigationFactory,
            ICommonSettings commonSettings,
            IDAMPanelsVisibilityManager panelsVisibilityManager,
            IMigrator migrator,
            EvderiaAPIHelper evderiaAPIHelper)
        {
            _imageReader = imageReader;
            _eventAggregator = EventInstance.EventAggregator;
            _dispatcher = container.UIDispatcher;
            _container = container;
            _navigationFactory = navigationFactory;
            _evderiaAPIHelper = evderiaAPIHelper;

            _migrator = migrator;

            // The application data folder name is used only to construct the WebHelper below.
            string appFolderName = pathsProvider.GetApplicationDataFolderName();
            _panelsVisibilityManager = panelsVisibilityManager;

            // Init managers
            _webHelper = new WebHelper(hardwareHelper, appFolderName, null, UpdateActivation, OnClosePopup);

            Init(nodeManager, storage, commonSettings);
        }

        public event Action<object> CurrentViewChanged;
        public event Action<object> CurrentLeftPanelViewModelChanged;
        public event Func<NavigationToViewEnum, Task> NavigationStarted;

        public void InitViewModels()
        {
            _navigationFactory.InitViewModels();
        }

        /// <summary>
        /// Checks the license and publishes the user name. For any type other than Activated, it
        /// shows the application window, routes Online to Login and Offline to ActivationView, and
        /// then waits on _tcs. Returns true on every path that completes.
        /// </summary>
        public async Task<bool> ShowActivationViewAsync()
        {
            // If an online re-check fails, OnOnlineReCheckFailed sends the user to the Login
            // module.
            LicenseTypeEnum type = await LicenseChecker.Instance.CheckAsync(OnOnlineReCheckFailed).KeepContext();
            var userName = LicenseChecker.Instance.GetUserName();
            _eventAggregator.GetEvent<UserNameChanged>().Publish(userName);

            if (type != LicenseTypeEnum.Activated)
            {
                DisplayApplicationHelper.ShowApplication();

                // Created before navigation starts. A later successful login reaches
                // SetFirstActivatedView through UpdateActivation, and that call completes this
                // instance.
                _tcs = new TaskCompletionSource<bool>();

                if (type == LicenseTypeEnum.Online)
                {
                    NavigationManager.Instance.NavigateToModuleAsync(NavigationToViewEnum.Login);
                }
                else if (type == LicenseTypeEnum.Offline)
                {
                    NavigationManager.Instance.NavigateToModuleAsync(NavigationToViewEnum.ActivationView);
                }

                await _tcs.Task.FreeContext();
            }

            return true;
        }

        /// <summary>
        /// The same cleanup as CloseApp but without the progress overlay or the re-entry guard. It
        /// is also the callback given to the plugin save dialog. Image loads are cancelled first,
        /// then the current document is prepared for cleaning, the hash is saved and the container
        /// is disposed before the application closes.
        /// </summary>
        public void Close()
        {
            _imageReader.CancellAllLoads();
            _container.PrepareCleanDocument(_container.CurrentImageDocument);
            _container.BlackListManager.SaveHash();
            _container.Dispose();

            CloseApplicationInstance();
        }

        /// <summary>
        /// Outside plugin mode, it restores the last view mode from settings. In plugin mode it
        /// goes straight to Edit_Photo. It then publishes TrialChanged and completes _tcs, which
        /// releases ShowActivationViewAsync.
        /// </summary>
        public void SetFirstActivatedView()
        {
            if (!PluginHelper.Instance.IsPluginMode)
            {
                SetViewFromSettings();
            }
            else
            {
                NavigationManager.Instance.NavigateToModuleAsync(NavigationToViewEnum.Edit_Photo);
            }

            _eventAggregator.GetEvent<TrialChanged>().Publish();

            _tcs?.TrySetResult(true);
        }

        /// <summary>
        /// Asks the factory for the left-panel view model of the current module. The change event
        /// is raised only if that instance differs from the one stored before.
        /// </summary>
        public void ChangePanelVisibilityOnModuleChanged()
        {
            NavigationToViewEnum mode = GetCurrentModule();

            object leftPanelViewModel = _navigationFactory.GetLeftPanelViewModel(mode);
            RaiseLeftPanelViewModelIsChanged(leftPanelViewModel);
        }

        /// <summary>
        /// The navigation event uses PublisherThread because its handler dispatches itself. The
        /// other handlers ask Prism for the UI thread. Passing false for
        /// keepSubscriberReferenceAlive makes Prism hold these subscriptions weakly.
        /// </summary>
        private void Init(NodeManager nodeManager, DAMStorage storage, ICommonSettings commonSettings)
        {
            nodeManager.SelectedFolderDeleted += OnSelectedFolderDeleted;
            IEventAggregator eventAggregator = EventInstance.EventAggregator;
            eventAggregator.GetEvent<NavigationToModuleEvent>().Subscribe(OnNavigationToModuleChanged, ThreadOption.PublisherThread, false);
            eventAggregator.GetEvent<ShowPurchase>().Subscribe(OnShowPurchase, ThreadOption.UIThread, false);
            eventAggregator.GetEvent<ShowEvderiaNews>().Subscribe(OnShowEvderiaNews, ThreadOption.UIThread, false);
            eventAggregator.GetEvent<ExportFinished>().Subscribe(OnExportFinished, ThreadOption.UIThread, false);
            // Routes the shared Close command to CloseApplication and replaces any action assigned
            // to it before.
            CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().FilesCommands.Close.ActionExecute = CloseApplication;
        }

        /// <summary>
        /// A standalone app goes through CloseApp. In plugin mode with unsaved changes, a modal
        /// save dialog opens. In plugin mode without unsaved changes, Close runs directly.
        /// </summary>
        private void CloseApplication()
        {
            if (!PluginHelper.Instance.IsPluginMode)
            {
                CloseApp();
            }
            else if (IsAnyUnsavedChanges())
            {
                FileSaveDialogView fileSaveDialogView = new FileSaveDialogView();
                // Close is handed to the dialog's view model. In this branch, shutdown depends on
                // that view model calling it.
                FileSaveDialogViewModel fileSaveDialogViewModel = new FileSaveDialogViewModel(Close, true);
                fileSaveDialogView.DataContext = fileSaveDialogViewModel;
                fileSaveDialogView.Owner = Application.Current.MainWindow;
                // Modal and owned by the main window, so this call blocks until the dialog closes.
                fileSaveDialogView.ShowDialog();
            }
            else
            {
                Close();
            }
        }

        private void CloseApp()
        {
            if (_isAppClosing)
            {
                return;
            }

            // The flag is set before any work begins, so a repeated close request while the
            // blocking progress is shown returns at once.
            _isAppClosing = true;
            ShowProgress showProgress = EventInstance.EventAggregator.GetEvent<ShowProgress>();
            ProgressInfo payload = new BlockingProgressInfo("Finishing Catalog Operations...".Translate());
            showProgress.Publish(payload);
            _imageReader.CancellAllLoads();
            _container.PrepareCleanDocument(_container.CurrentImageDocument);
            _container.BlackListManager.SaveHash();
            _container.Dispose();
            EventInstance.EventAggregator.GetEvent<HideProgress>().Publish();
            CloseApplicationInstance();
        }

        private void CloseApplicationInstance()
        {
            DisplayApplicationHelper.CloseApplication();
        }

        /// <summary>
        /// When the selected folder is deleted, the model falls back to the DAM module.
        /// </summary>
        private void OnSelectedFolderDeleted()
        {
            SetDefaultView();
        }

        private void OnOnlineReCheckFailed()
        {
            NavigationManager.Instance.NavigateToModuleAsync(NavigationToViewEnum.Login);
        }

        private void SetDefaultView()
        {
            NavigationManager.Instance.NavigateToModuleAsync(NavigationToViewEnum.DAM);
        }

        private void SetViewFromSettings()
        {
            // A null or empty selected document guid forces DAMMode whatever mode was saved. For
            // example, guid "" with saved EditMode gives DAMMode, while a stored guid with
            // EditMode restores EditMode.
            ViewModesEnum viewMode = string.IsNullOrEmpty(SettingsProvider.DAMSettings.SelectedDocumentGuid) ? ViewModesEnum.DAMMode : SettingsProvider.DAMSettings.SelectedViewMode;
            NavigationManager.Instance.NavigateToViewModeAsync(viewMode);
        }

        private FrameworkElement GetView(NavigationToViewEnum navigationToViewMode)
        {
            return _navigationFactory.GetImageModeView(navigationToViewMode);
        }

        /// <summary>
        /// Runs synchronously on the UI dispatcher. The async leave path is chosen when the current
        /// view's DataContext implements INavigateAwareAsync. The return keeps the sync branch from
        /// running as well.
        /// </summary>
        private void OnNavigationToModuleChanged(NavigationToViewEnum navigationToViewMode)
        {
            _dispatcher.Invoke(() =>
            {
                if (_currentView?.DataContext is INavigateAwareAsync)
                {
                    OnNavigationToModule(navigationToViewMode, true);
                    return;
                }
                OnNavigationToModule(navigationToViewMode, false);
            });
        }

        /// <summary>
        /// Acts only when the previous module was Login, ActivationView, ChangePassword, DAM or
        /// PresetsView. Then DAM or PresetsView disables editing and Edit_Photo enables it. For
        /// example, DAM to Edit_Photo raises true, while Edit_Photo to DAM raises nothing.
        /// </summary>
        private void RaiseEditingEnabledChanged(NavigationToViewEnum navigationToViewMode)
        {
            NavigationToViewEnum previousModule = NavigationManager.Instance.GetPreviousModule();
            if (previousModule == NavigationToViewEnum.Login || previousModule == NavigationToViewEnum.ActivationView ||
                previousModule == NavigationToViewEnum.ChangePassword || previousModule == NavigationToViewEnum.DAM ||
                previousModule == NavigationToViewEnum.PresetsView)
            {
                if (navigationToViewMode == NavigationToViewEnum.DAM || navigationToViewMode == NavigationToViewEnum.PresetsView)
                {
                    _container.UIController.RaiseEditingEnabledChanged(false);
                }

                if (navigationToViewMode == NavigationToViewEnum.Edit_Photo)
                {
                    _container.UIController.RaiseEditingEnabledChanged(true);
                }
            }
        }

        private async void OnNavigationToModule(NavigationToViewEnum navigationToViewMode, bool isAsync)
        {
            // The target view is fetched before the outgoing view is told it is being left.
            FrameworkElement requiredView = GetView(navigationToViewMode);

            if (isAsync)
            {
                await CallOnNavigateFromAsync(_currentView).KeepContext();
            }
            else
            {
                CallOnNavigateFrom(_currentView);
            }

            var imageDoc = _container.CurrentImageDocument;
            // IsDocumentModule is true for every module except DAM and PresetsView, so the extra
            // checks let Login, ActivationView, ChangePassword and Erase go through. For example,
            // with no document, Edit_Photo stops here but Login continues. When it stops, the
            // outgoing view has already been notified and _currentView is unchanged.
            if ((imageDoc == null || imageDoc.IsDocumentCleaned) &&
                IsDocumentModule(navigationToViewMode) &&
                navigationToViewMode != NavigationToViewEnum.Login &&
                navigationToViewMode != NavigationToViewEnum.ActivationView &&
                navigationToViewMode != NavigationToViewEnum.ChangePassword &&
                navigationToViewMode != NavigationToViewEnum.Erase)
            {
                return;
            }
            // Runs before _currentView changes. If the DataContext implements neither interface,
            // the ArgumentException leaves the stored view and the panels as they were.
            await CallOnNavigateToAsync(requiredView).KeepContext();

            _currentView = requiredView;
            UpdateMainContentViewModel(requiredView);

            _panelsVisibilityManager.OnNavigateToModule(navigationToViewMode);

            RaiseEditingEnabledChanged(navigationToViewMode);


            // Only Edit_Photo and DAM are saved, and SetViewFromSettings reads them at the next
            // start.
            SaveSelectedMode(navigationToViewMode);
        }

        /// <summary>
        /// False only for DAM and PresetsView; every other module needs an image document.
        /// </summary>
        private bool IsDocumentModule(NavigationToViewEnum navigationToViewMode)
        {
            if (navigationToViewMode == NavigationToViewEnum.DAM || navigationToViewMode == NavigationToViewEnum.PresetsView)
            {
                return false;
            }

            return true;
        }

        private void UpdateMainContentViewModel(FrameworkElement currentView)
        {
            RaiseCurrentViewIsChanged(currentView);
        }

        /// <summary>
        /// Other modules leave the saved mode as it is, so the last Edit or DAM choice is kept.
        /// </summary>
        private void SaveSelectedMode(NavigationToViewEnum navigationToViewMode)
        {
            switch (navigationToViewMode)
            {
                case NavigationToViewEnum.Edit_Photo:
                    SettingsProvider.DAMSettings.SelectedViewMode = ViewModesEnum.EditMode;
                    break;
                case NavigationToViewEnum.DAM:
                    SettingsProvider.DAMSettings.SelectedViewMode = ViewModesEnum.DAMMode;
                    break;
            }
        }

        /// <summary>
        /// Builds the purchase URL from the current user token and passes an empty list along with
        /// it.
        /// </summary>
        private void OnShowPurchase()
        {
            string userToken = LicenseChecker.Instance.GetUserToken();
            string url = _evderiaAPIHelper.GetPurchaseUrl(userToken);
            _webHelper.ShowPurchase(url, new List<string>());
        }

        private void OnShowEvderiaNews(int launchNumber)
        {
            // Forwards the launch number to the web helper's news window without awaiting the
            // result.
            _webHelper.ShowEvderiaNewsAsync(launchNumber).DontAwait();
        }

        /// <summary>
        /// With a trial license, every export result except TrialError sends the user to Login. A
        /// trial success navigates there, while a trial TrialError stays put.
        /// </summary>
        private void OnExportFinished(ExportResultEnum exportResult)
        {
            if (exportResult != ExportResultEnum.TrialError && LicenseChecker.Instance.IsTrial)
            {
                NavigationManager.Instance.NavigateToModuleAsync(NavigationToViewEnum.Login);
            }
        }

        /// <summary>
        /// The string argument is ignored; the web window is simply closed.
        /// </summary>
        private void OnClosePopup(string s)
        {
            _webHelper.CloseWebWindow();
        }

        /// <summary>
        /// The WebHelper callback applies the user data JSON to the license checker and publishes
        /// TrialChanged. If Login is still current and the license is now activated, it runs
        /// SetFirstActivatedView on the dispatcher, which also completes _tcs.
        /// </summary>
        public async Task UpdateActivation(string userDataJson)
        {
            await LicenseChecker.Instance.OnActivationResultAsync(userDataJson).FreeContext();

            _eventAggregator.GetEvent<TrialChanged>().Publish();

            if (NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.Login) && LicenseChecker.Instance.IsActivated)
            {
                _dispatcher.Invoke(SetFirstActivatedView);
            }
        }

        /// <summary>
        /// The async interface is tested first, so a DataContext that implements both interfaces
        /// gets only OnNavigateToAsync. The current image document may be null.
        /// </summary>
        private async Task CallOnNavigateToAsync(FrameworkElement currentView)
        {
            var currentImageDocument = _container.CurrentImageDocument;

            switch (currentView?.DataContext)
            {
                case INavigateAwareAsync navigateAwareAsync:
                    await navigateAwareAsync.OnNavigateToAsync(currentImageDocument).KeepContext();
                    break;
                case INavigateAware navigateAware:
                    navigateAware.OnNavigateTo(currentImageDocument);
                    break;
                default:
                    throw new ArgumentException("Cannot navigate to the item that does not implement INavigateAware!");
            }
        }

        /// <summary>
        /// Does nothing when there is no view or its DataContext is not INavigateAware.
        /// </summary>
        private void CallOnNavigateFrom(FrameworkElement currentView)
        {
            (currentView?.DataContext as INavigateAware)?.OnNavigateFrom();
        }

        /// <summary>
        /// Falls back to an already completed task when there is no view or no async-aware
        /// DataContext.
        /// </summary>
        private async Task CallOnNavigateFromAsync(FrameworkElement currentView)
        {
            await ((currentView?.DataContext as INavigateAwareAsync)?.OnNavigateFromAsync() ?? Task.CompletedTask);
        }

        private void RaiseCurrentViewIsChanged(object currentView)
        {
            CurrentViewChanged?.Invoke(currentView);
        }

        private void RaiseLeftPanelViewModelIsChanged(object currentLeftPanelViewModel)
        {
            if (_currentLeftPanelViewModel != currentLeftPanelViewModel)
            {
                _currentLeftPanelViewModel = currentLeftPanelViewModel;
                CurrentLeftPanelViewModelChanged?.Invoke(_currentLeftPanelViewModel);
            }
        }

        /// <summary>
        /// True only when the current document is an IImageDocument that reports unsaved changes. A
        /// null document or another type gives false.
        /// </summary>
        private bool IsAnyUnsavedChanges()
        {
            return (_container.CurrentImageDocument as IImageDocument)?.GetUnsavedChangesPresent() == true;
        }

        private NavigationToViewEnum GetCurrentModule()
        {
            return NavigationManager.Instance.GetCurrentModule();
        }
    }
}
