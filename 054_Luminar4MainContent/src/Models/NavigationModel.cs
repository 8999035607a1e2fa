/*
 * Drives main-area navigation and application shutdown. A NavigationToModuleEvent is marshalled
 * onto the UI dispatcher, and the outgoing view model gets a navigate-from call. Document modules
 * are then refused when no usable image document exists; otherwise the incoming view model gets a
 * navigate-to call, becomes _currentView and raises CurrentViewChanged, after which panel
 * visibility, editing state and the saved mode are updated. ShowTrialViewAsync waits on a
 * TaskCompletionSource that SetFirstActivatedView completes once activation succeeds through the
 * WebHelper callback. Both close paths cancel image loads, clean the current document, save the
 * blacklist hash and dispose the container before closing the application.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using Common.Core.Interfaces;
using Common.ExportDialog.ViewModels;
using Common.FileSaveDialog.ViewModels;
using Common.FileSaveDialog.Views;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.ExportEvents;
using Common.Infrastructure.Events.LicenseEvents;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Events.WebEvents;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Interfaces.Migration;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Common.Localizer.Helpers;
using Common.Login.Views;
using Common.Plugin;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar.Core.Containers;
using Luminar.Core.Documents;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Core.Storages;
using Luminar.DAM.Infrastructure.Interfaces;
using Luminar.WebView.Helpers;
using Luminar4.MainContent.Models.Factories;
using Luminar4.Onboarding.Views;
using Common.Infrastructure.Common.Extensions;
using Common.Settings;
using Luminar.DAM.Gallery.VIewModels;
using Prism.Events;

namespace Luminar4.MainContent.Models
{
    public class NavigationModel : INavigationModel
    {
        private readonly IMigrator _migrator;
        private readonly ITutorialService _tutorialService;
        private readonly IImageReaderWrapper _imageReader;

        private readonly IEventAggregator _eventAggregator;
        private readonly WebHelper _webHelper;
        /// <summary>
        /// View shown in the main area. While it is null, OnNavigationToModuleChanged takes the
        /// synchronous path, and the null-conditional navigate-from call does nothing.
        /// </summary>
        private FrameworkElement _currentView;
        /// <summary>
        /// Last left-panel view model that was raised; RaiseLeftPanelViewModelIsChanged compares
        /// against it to skip repeat notifications.
        /// </summary>
        private object _currentLeftPanelViewModel;

        private readonly IDispatcher _dispatcher;
        private readonly DAMContainer _container;
        private readonly NavigationFactory _navigationFactory;
        private IDAMPanelsVisibilityManager _panelsVisibilityManager;
        /// <summary>
        /// Set on the first CloseApp call and never cleared, so the shutdown sequence there runs at
        /// most once.
        /// </summary>
        private bool _isAppClosing;

        public event Action<object> CurrentViewChanged;

        public event Action<object> CurrentLeftPanelViewModelChanged;

        public NavigationModel(IImageReaderWrapper imageReader, DAMContainer container, NodeManager nodeManager, DAMStorage storage,
                               GalleryManager galleryManager, IDAMPathsProvider pathsProvider, IHardwareHelper hardwareHelper,
                               NavigationFactory navigationFactory, IDAMSettings damSettings, ICommonSettings commonSettings, 
                               IDAMPanelsVisibilityManager panelsVisibilityManager, ITutorialService tutorialService, IMigrator migrator)
        {
            _migrator = migrator;
            _tutorialService = tutorialService;
            _imageReader = imageReader;

            _eventAggregator = EventContainer.EventInstance.EventAggregator;
            _dispatcher = container.UIDispatcher;
            _container = container;
            _navigationFactory = navigationFactory;

            var dataFolderName = pathsProvider.GetApplicationDataFolderName();

            _panelsVisibilityManager = panelsVisibilityManager;
            // WebHelper reports back through OnActivationResult (activation payload) and
            // OnClosePopup (closes the web window).
            _webHelper = new WebHelper(hardwareHelper, dataFolderName, null, OnActivationResult, OnClosePopup);
            // Runs last, so every field is assigned before any event subscription can fire a
            // handler.
            Init(nodeManager, storage, commonSettings);
        }

        /// <summary>
        /// Empty body; the state argument is ignored.
        /// </summary>
        public void SetLoadAfterOnboardingState(bool state)
        {
        }

        /// <summary>
        /// Created each time the trial view is shown after a failed check, and completed by
        /// SetFirstActivatedView. It stays null until the first such check, which is why it is
        /// accessed with ?. there.
        /// </summary>
        private TaskCompletionSource<bool> _tcs;
        /// <summary>
        /// Returns false on every path. When the license check fails, it brings the application
        /// forward, opens the trial view and does not return until _tcs is completed by a
        /// successful activation.
        /// </summary>
        public async Task<bool> ShowTrialViewAsync()
        {
            // ConfigureAwait(true) resumes on the captured context, so ShowApplication and the
            // navigation run there.
            var res = await LicenseChecker.Instance.CheckAsync(OnOnlineReCheckFailed).ConfigureAwait(true);
            if (!res)
            {
                ApplicationHelper.ShowApplication();

                _tcs = new TaskCompletionSource<bool>();
                NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.TrialView);
                // ConfigureAwait(false) is enough here because only the return follows.
                await _tcs.Task.ConfigureAwait(false);
            }

            return false;
        }


        private void Init(NodeManager nodeManager, DAMStorage storage, ICommonSettings commonSettings)
        {
            // Deleting the selected folder sends the main area back to the Organizer.
            nodeManager.SelectedFolderDeleted += OnSelectedFolderDeleted;
            _eventAggregator.GetEvent<NavigationToModuleEvent>().Subscribe(OnNavigationToModuleChanged);
            // ShowPurchase, ShowEvderiaNews and ExportFinished are delivered on the UI thread.
            // NavigationToModuleEvent is not, so its handler marshals through _dispatcher itself.
            _eventAggregator.GetEvent<ShowPurchase>().Subscribe(OnShowPurchase, ThreadOption.UIThread);
            _eventAggregator.GetEvent<ShowEvderiaNews>().Subscribe(OnShowEvderiaNews, ThreadOption.UIThread);
            _eventAggregator.GetEvent<ExportFinished>().Subscribe(OnExportFinished, ThreadOption.UIThread);

            // The shared Close command now ends up in CloseApplication.
            CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().FilesCommands.Close.ActionExecute = CloseApplication;
        }

        private void StopScenario()
        {
            if (_tutorialService.IsTutorialMode)
            {
                _tutorialService.StopScenario(false);
            }
        }

        /// <summary>
        /// Outside plugin mode it shuts down through CloseApp. In plugin mode it asks about unsaved
        /// changes in a modal save dialog that receives Close as its callback, and closes directly
        /// when nothing is unsaved.
        /// </summary>
        private void CloseApplication()
        {
            StopScenario();
            if (!PluginHelper.Instance.IsPluginMode)
            {
                CloseApp();
                return;
            }

            if (IsAnyUnsavedChanges())
            {
                var dlg = new FileSaveDialogView();
                var fileSaveDlgVm = new FileSaveDialogViewModel(Close, true);
                dlg.DataContext = fileSaveDlgVm;
                // Owning the dialog by the main window keeps it modal over that window.
                dlg.Owner = Application.Current.MainWindow;
                dlg.ShowDialog();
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
            _isAppClosing = true;

            // A blocking progress indicator is shown during the teardown and hidden before the
            // application instance is closed.
            var progress = new BlockingProgressInfo(TranslatorExtension.Translate("Finishing Catalog Operations..."));
            EventContainer.EventInstance.EventAggregator.GetEvent<ShowProgress>().Publish(progress);


            // Pending loads are cancelled first so nothing loads into the document while it is
            // cleaned and the container disposed.
            _imageReader.CancellAllLoads();            
            _container.PrepareCleanDocument(_container.CurrentImageDocument);
            _container.BlackListManager.SaveHash();

            // Disposal comes after SaveHash because the hash is saved through the container's
            // BlackListManager.
            _container.Dispose();

            EventContainer.EventInstance.EventAggregator.GetEvent<HideProgress>().Publish();

            CloseApplicationInstance();
        }

        private void CloseApplicationInstance()
        {
            ApplicationHelper.CloseApplication();
        }

        /// <summary>
        /// Same teardown as CloseApp, but without the progress indicator or the re-entry guard;
        /// plugin mode reaches it directly or through the save dialog.
        /// </summary>
        public void Close()
        {
            _imageReader.CancellAllLoads();            
            _container.PrepareCleanDocument(_container.CurrentImageDocument);
            _container.BlackListManager.SaveHash();

            _container.Dispose();

            CloseApplicationInstance();
        }

        private void OnSelectedFolderDeleted()
        {
            SetDefaultView();
        }

        /// <summary>
        /// Given to LicenseChecker.CheckAsync as the callback for a failed online recheck.
        /// </summary>
        private void OnOnlineReCheckFailed()
        {
            NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.TrialView);
        }

        private void OnCheckActivationSuccess()
        {
            SetFirstActivatedView();            
        }

        /// <summary>
        /// Plugin mode always opens the Image module; otherwise the saved mode is restored.
        /// Afterwards it publishes TrialChanged and releases any pending ShowTrialViewAsync.
        /// </summary>
        public void SetFirstActivatedView()
        {
            if (!PluginHelper.Instance.IsPluginMode)
            {
                SetViewFromSettings();
            }
            else
            {
                NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Image);
            }
            _eventAggregator.GetEvent<TrialChanged>().Publish();

            _tcs?.TrySetResult(true);//allow navigation to proceed.
        }

        private void SetDefaultView()
        {
            NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Organizer);
        }

        private void SetViewFromSettings()
        {
            // Without a selected document guid the Organizer opens even when the saved mode is
            // Image. For example, an empty guid with a saved Image mode still opens the Organizer.
            var viewMode = string.IsNullOrEmpty(SettingsProvider.DAMSettings.SelectedDocumentGuid) ? ViewModesEnum.Organizer : SettingsProvider.DAMSettings.SelectedViewMode;
            NavigationManager.Instance.NavigateToViewMode(viewMode);
        }

        private FrameworkElement GetView(NavigationToViewEnum navigationToViewMode)
        {
            return _navigationFactory.GetImageModeView(navigationToViewMode);
        }

        private void OnNavigationToModuleChanged(NavigationToViewEnum navigationToViewMode)
        {
            // OnNavigationToModule is async void, so Invoke returns once it reaches its first
            // incomplete await, not when the navigation finishes.
            _dispatcher.Invoke(() =>
            {
                if(_currentView?.DataContext is INavigateAwareAsync)
                {
                    OnNavigationToModule(navigationToViewMode, true);
                }
                else
                {
                    OnNavigationToModule(navigationToViewMode, false);
                }
            });
        }

        /// <summary>
        /// Editing state changes only when leaving TrialView, Organizer or TrialViewInImageMode:
        /// going to Organizer or TrialViewInImageMode disables it, and going to Image enables it.
        /// For example, Organizer to Image raises true, while Image to Organizer raises nothing
        /// because the previous module is Image.
        /// </summary>
        private void RaiseEditingEnabledChanged(NavigationToViewEnum navigationToViewMode)
        {
            var prevView = NavigationManager.Instance.GetPreviousModule();
            if (prevView == NavigationToViewEnum.TrialView || prevView == NavigationToViewEnum.Organizer  ||
                prevView == NavigationToViewEnum.TrialViewInImageMode)
            {
                if (navigationToViewMode == NavigationToViewEnum.Organizer || navigationToViewMode == NavigationToViewEnum.TrialViewInImageMode)
                {
                    _container.UIController.RaiseEditingEnabledChanged(false);
                }   

                if (navigationToViewMode == NavigationToViewEnum.Image)
                {
                    _container.UIController.RaiseEditingEnabledChanged(true);
                }
            }
        }

        private async void OnNavigationToModule(NavigationToViewEnum navigationToViewMode, bool isAsync)
        {
            // The target view is fetched before the outgoing view is notified, so the factory is
            // consulted even when the navigation is later abandoned.
            var requiredView = GetView(navigationToViewMode);

            if (isAsync)
            {
                await CallOnNavigateFromAsync(_currentView).ConfigureAwait(true);
            }
            else
            {
                CallOnNavigateFrom(_currentView);
            }
            
            var document = _container.CurrentImageDocument;
            // With no document or a cleaned one, every document module is abandoned unless the
            // view is TrialView or OnboardingMainView. By this point the outgoing view model has
            // already had its navigate-from call, and _currentView is left unchanged.
            if (document == null || document.IsDocumentCleaned)
            {
                if (IsDocumentModule(navigationToViewMode) && !(requiredView is TrialView) &&
                                                              !(requiredView is OnboardingMainView))
                {
                    return;
                }
            }
            
            // Throws ArgumentException when the view's DataContext implements neither navigation
            // interface, before _currentView is replaced.
            await CallOnNavigateToAsync(requiredView).ConfigureAwait(true);

            // Assigned only after navigate-to completes; the next navigation's async or sync
            // choice is based on this view.
            _currentView = requiredView;

            UpdateMainContentViewModel(requiredView);

            _panelsVisibilityManager.OnNavigateToModule(navigationToViewMode);
            RaiseEditingEnabledChanged(navigationToViewMode);

            // Only Image and Organizer are persisted; modules such as TrialView leave the saved
            // mode as it was.
            SaveSelectedMode(navigationToViewMode);
        }

        private bool IsDocumentModule(NavigationToViewEnum navigationToViewMode)
        {
            // True for every module except Organizer and TrialViewInImageMode, which need no open
            // document.
            return navigationToViewMode != NavigationToViewEnum.Organizer &&
                   navigationToViewMode != NavigationToViewEnum.TrialViewInImageMode;
        }
        
        private void UpdateMainContentViewModel(FrameworkElement currentView)
        {
            RaiseCurrentViewIsChanged(currentView);
        }

        private void SaveSelectedMode(NavigationToViewEnum navigationToViewMode)
        {
            switch (navigationToViewMode)
            {
                case NavigationToViewEnum.Image:
                    SettingsProvider.DAMSettings.SelectedViewMode = ViewModesEnum.Image;
                    break;

                case NavigationToViewEnum.Organizer:
                    SettingsProvider.DAMSettings.SelectedViewMode = ViewModesEnum.Organizer;
                    break;
            }
        }

        private void OnShowPurchase()
        {
            _webHelper.ShowPurchase(UrlManager.Instance.GetUrlPurchase(ApplicationHelper.ClientId), new List<string>(), ApplicationHelper.IsNorlaRio);
        }

        private void OnShowEvderiaNews(int launchNumber)
        {
            // Started without awaiting through DontAwait; the handler returns at once.
            _webHelper.ShowEvderiaNewsAsync(launchNumber).DontAwait();
        }

        private void OnExportFinished(ExportResultEnum exportResult)
        {
            // Any result other than ExportResultEnum.Export sends a trial user to the trial view.
            if (exportResult != ExportResultEnum.Export && LicenseChecker.Instance.IsTrial)
            {
                NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.TrialView);
            }
        }


        private void OnClosePopup(string s)
        {
            _webHelper.CloseWebWindow();
        }


        /// <summary>
        /// WebHelper callback: the payload goes to LicenseChecker, and TrialChanged is published.
        /// If the trial view is current and the license is no longer a trial,
        /// OnCheckActivationSuccess runs on the application dispatcher; it is skipped when
        /// Application.Current or its Dispatcher is null.
        /// </summary>
        private void OnActivationResult(string s)
        {
            LicenseChecker.Instance.OnActivationResult(s);
            _eventAggregator.GetEvent<TrialChanged>().Publish();

            if (NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.TrialView) && !LicenseChecker.Instance.IsTrial)
            {
                Application.Current?.Dispatcher?.Invoke(OnCheckActivationSuccess);
            }
        }

        private async Task CallOnNavigateToAsync(FrameworkElement currentView)
        {
            var document = _container.CurrentImageDocument;
            // Case order gives INavigateAwareAsync priority, so a view model implementing both
            // interfaces gets only the async call.
            switch (currentView?.DataContext)
            {
                case INavigateAwareAsync iAsync:
                    await iAsync.OnNavigateToAsync(document).ConfigureAwait(true);
                    break;
                case INavigateAware i:
                    i.OnNavigateTo(document);
                    break;
                default:
                    throw new ArgumentException("Cannot navigate to the item that does not implement INavigateAware!");
            }
        }

        private void CallOnNavigateFrom(FrameworkElement currentView)
        {
            (currentView?.DataContext as INavigateAware)?.OnNavigateFrom();
        }

        private Task CallOnNavigateFromAsync(FrameworkElement currentView)
        {
            // OnNavigationToModule takes this path only when _currentView's DataContext implements
            // INavigateAwareAsync.
            return (currentView?.DataContext as INavigateAwareAsync)?.OnNavigateFromAsync();
        }

        private void RaiseCurrentViewIsChanged(object currentView)
        {
            CurrentViewChanged?.Invoke( currentView);
        }

        private void RaiseLeftPanelViewModelIsChanged(object currentLeftPanelViewModel)
        {
            // Reference comparison: raising the same instance again fires no event.
            if (_currentLeftPanelViewModel != currentLeftPanelViewModel)
            {
                _currentLeftPanelViewModel = currentLeftPanelViewModel;
                CurrentLeftPanelViewModelChanged?.Invoke(_currentLeftPanelViewModel);
            }
        }

        public void ChangePanelVisibilityOnModuleChanged()
        {
            // The left-panel view model comes from the factory for the current module, and the
            // event fires only when the instance differs.
            var currentModule = GetCurrentModule();
            var viewModel = _navigationFactory.GetLeftPanelViewModel(currentModule);
            RaiseLeftPanelViewModelIsChanged(viewModel);
        }

        private bool IsAnyUnsavedChanges()
        {
            // Only an IImageDocument is checked; a null document or any other type counts as
            // having no unsaved changes, so CloseApplication closes directly.
            var document = _container.CurrentImageDocument as IImageDocument;

            if (document == null)
            {
                return false;
            }

            return document.GetUnsavedChangesPresent();
        }

        private NavigationToViewEnum GetCurrentModule()
        {
            return NavigationManager.Instance.GetCurrentModule();
        }
    }
}
