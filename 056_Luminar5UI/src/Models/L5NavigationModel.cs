using System;
using System.Threading.Tasks;
using System.Windows;
using Common.Core.Events.DocumentEvents;
using Common.Core.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.LicenseEvents;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Events.WebEvents;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Common.MVVM.Helper;
using Common.Web.Helpers;
using Common.Web.Licensing;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar5.UI.Models.Factories;
using Prism.Events;

namespace Luminar5.UI.Models
{
    /// <summary>
    /// The main content's navigation in this version: the module's view made by the navigation
    /// factory, the image strip, the web pages shown over the content, the licence and account
    /// screens, which hold the program until the licence lets it be used, and closing.
    /// </summary>
    public class L5NavigationModel : INavigationModel, IAccountNavigationModel
    {
        private readonly L5NavigationFactory _navigationFactory;
        private readonly IEventAggregator _eventAggregator;
        private readonly IDispatcher _dispatcher;
        private readonly MainContainer _mainContainer;
        private readonly IDAMPanelsVisibilityManager _panelsVisibilityManager;
        private readonly ILicenseChecker _licenseChecker;
        private readonly EvderiaAPIHelper _evderiaAPIHelper;

        private FrameworkElement _currentView;
        private NavigationToViewEnum _currentViewMode;
        private object _currentStripeViewModel;
        private bool _isAppClosing;

        /// <summary>
        /// Set while a licence screen is shown at start; SetFirstActivatedView completes it.
        /// </summary>
        private TaskCompletionSource<bool> _tcs;

        public event Action<object> CurrentViewChanged;
        public event Action<object> CurrentLeftPanelViewModelChanged;
        public event Action<object> CurrentStripeViewModelChanged;
        public event Action<IView> WebViewChanged;
        public event Func<NavigationToViewEnum, Task> NavigationStarted;

        public L5NavigationModel(L5NavigationFactory navigationFactory, IEventAggregator eventAggregator, IDispatcher dispatcher,
            MainContainer mainContainer, IDAMPanelsVisibilityManager panelsVisibilityManager, ILicenseChecker licenseChecker,
            EvderiaAPIHelper evderiaAPIHelper)
        {
            _navigationFactory = navigationFactory;
            _eventAggregator = eventAggregator;
            _dispatcher = dispatcher;
            _mainContainer = mainContainer;
            _panelsVisibilityManager = panelsVisibilityManager;
            _licenseChecker = licenseChecker;
            _evderiaAPIHelper = evderiaAPIHelper;

            _eventAggregator.GetEvent<NavigationToModuleEvent>().Subscribe(OnNavigationToModule, ThreadOption.PublisherThread, true);
            _eventAggregator.GetEvent<NavigationToAccountModuleEvent>().Subscribe(OnNavigationToAccountModule, ThreadOption.UIThread, true);
            _eventAggregator.GetEvent<ShowWebScreen>().Subscribe(OnShowWebScreen, ThreadOption.UIThread, true);
            _eventAggregator.GetEvent<ShowPurchase>().Subscribe(OnShowPurchase, ThreadOption.UIThread, true);
            _eventAggregator.GetEvent<ShowExtensionsShop>().Subscribe(OnShowExtensionsShop, ThreadOption.UIThread, true);
            CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().FilesCommands.Close.ActionExecute = Close;
        }

        public void InitViewModels()
        {
            _navigationFactory.InitViewModels();
            RaiseStripeViewModelChanged(_navigationFactory.GetStripeViewModel());
        }

        /// <summary>
        /// An activated licence goes straight on, released from the start's licence lock. Otherwise
        /// the window is shown with the licence screen that the licence type needs, which keeps the
        /// lock, and the call waits until SetFirstActivatedView.
        /// </summary>
        public async Task<bool> ShowActivationViewAsync(LicenseTypeEnum licenseType)
        {
            if (licenseType == LicenseTypeEnum.Activated)
            {
                _licenseChecker.UnlockNavigation();
                return true;
            }

            DisplayApplicationHelper.ShowApplication();
            _tcs = new TaskCompletionSource<bool>();
            await NavigationManager.Instance.NavigateToModuleAsync(GetLicenseView(licenseType)).KeepContext();
            return await _tcs.Task.FreeContext();
        }

        /// <summary>
        /// During a trial the trial screen is shown until SetFirstActivatedView; returns whether it
        /// was shown.
        /// </summary>
        public async Task<bool> ShowTrialViewAsync()
        {
            if (!_licenseChecker.IsTrial)
            {
                return false;
            }

            DisplayApplicationHelper.ShowApplication();
            _tcs = new TaskCompletionSource<bool>();
            await NavigationManager.Instance.NavigateToModuleAsync(NavigationToViewEnum.TrialInfo).KeepContext();
            await _tcs.Task.FreeContext();
            return true;
        }

        /// <summary>
        /// The tutorial's notice is shown by the tutorial itself in this version.
        /// </summary>
        public void ShowTutorialNotification()
        {
        }

        /// <summary>
        /// Opens the editor's image view (the right panel shows the library, edit or presets panel
        /// kept in the settings) and releases a start that waits behind a licence screen. Only a
        /// licence that lets the program be used (activated, a trial, an overdue subscription's
        /// grace) releases the licence lock and goes on; otherwise the licence screen stays.
        /// </summary>
        public void SetFirstActivatedView()
        {
            _licenseChecker.UnlockNavigation();
            if (NavigationManager.Instance.IsLockedByLicense)
            {
                return;
            }

            NavigationManager.Instance.NavigateToModuleAsync(NavigationToViewEnum.SingleImageEdit).DontAwait();
            _tcs?.TrySetResult(true);
        }

        /// <summary>
        /// A signed-in user's activation is handed to the licence checker; once it is activated,
        /// a start that waits behind a licence screen goes on to the first view.
        /// </summary>
        public async Task UpdateActivation(string userDataJson)
        {
            await _licenseChecker.OnActivationResultAsync(userDataJson).FreeContext();
            _eventAggregator.GetEvent<TrialChanged>().Publish();

            if (_licenseChecker.IsActivated)
            {
                _dispatcher.Invoke(SetFirstActivatedView);
            }
        }

        public Task ShowSubscriptionOverdueViewAsync()
        {
            return NavigationManager.Instance.NavigateToModuleAsync(NavigationToViewEnum.SubscriptionOverdue);
        }

        public void ChangePanelVisibilityOnModuleChanged()
        {
            RaiseStripeViewModelChanged(_navigationFactory.GetStripeViewModel());
        }

        /// <summary>
        /// Closes the catalogue once, then the main window, which ends the program.
        /// </summary>
        public void Close()
        {
            if (_isAppClosing)
            {
                return;
            }

            _isAppClosing = true;
            _mainContainer.CloseCurrentCatalogAsync()
                .ContinueWith(_ => DisplayApplicationHelper.CloseApplication(), TaskScheduler.Default).DontAwait();
        }

        private static NavigationToViewEnum GetLicenseView(LicenseTypeEnum licenseType)
        {
            return licenseType switch
            {
                LicenseTypeEnum.Trial => NavigationToViewEnum.TrialInfo,
                LicenseTypeEnum.Offline => NavigationToViewEnum.TrialInfo,
                LicenseTypeEnum.Expired => NavigationToViewEnum.SubscriptionOverdue,
                _ => NavigationToViewEnum.LoginRequest
            };
        }

        /// <summary>
        /// A licence screen holds the program (the licence lock) until the licence lets it be used.
        /// </summary>
        private void OnNavigationToModule(NavigationToViewEnum mode)
        {
            if (NavigationManager.IsLicenseModule(mode))
            {
                _licenseChecker.LockNavigation();
            }

            NavigationToViewEnum previousMode = NavigationManager.Instance.GetPreviousModule();
            _dispatcher.Invoke(() => NavigateToModuleAsync(mode, previousMode).DontAwaitLogError());
        }

        /// <summary>
        /// The account's main screen is the program's first activated view; the other account
        /// screens are shown through their modules (AccountNavigationManager).
        /// </summary>
        private void OnNavigationToAccountModule(NavigationToAccountViewEnum view)
        {
            if (view == NavigationToAccountViewEnum.Main)
            {
                SetFirstActivatedView();
            }
        }

        /// <summary>
        /// The new view is made first, the old one is left, the new one entered and shown, and
        /// the panels follow the module. A module that has no view of its own keeps the current
        /// view, but leaves a mask mode's view or erase's for the editor's image view unless it is
        /// used while staying in the mask (NavigationManager.IsKeptInMaskMode); the view left hears
        /// the module. Editing is enabled when the editor is entered at the start or from a licence
        /// screen, as the older navigation did; moves between the editor and its tools leave it.
        /// </summary>
        private async Task NavigateToModuleAsync(NavigationToViewEnum mode, NavigationToViewEnum previousMode)
        {
            if (NavigationStarted != null)
            {
                await NavigationStarted.Invoke(mode).KeepContext();
            }

            FrameworkElement view = _navigationFactory.GetImageModeView(mode)
                ?? ((MaskModesManager.Instance.IsMaskMode(_currentViewMode) || _currentViewMode == NavigationToViewEnum.Erase)
                    && !NavigationManager.IsKeptInMaskMode(mode) ? _navigationFactory.GetImageModeView(NavigationToViewEnum.Develop) : null);
            if (view != null && view != _currentView)
            {
                await CallOnNavigateFromAsync(_currentView, mode).KeepContext();
                CallOnNavigateTo(view);
                _currentView = view;
                _currentViewMode = mode;
                CurrentViewChanged?.Invoke(view);
            }

            _panelsVisibilityManager.OnNavigateToModule(mode);

            if (mode is NavigationToViewEnum.Develop or NavigationToViewEnum.SingleImageEdit
                && (previousMode == NavigationToViewEnum.None || NavigationManager.IsLicenseModule(previousMode)))
            {
                _eventAggregator.GetEvent<EditingEnabledChanged>().Publish(true);
            }
        }

        /// <summary>
        /// This version's views read the open image from the composer storage, so no document is
        /// handed on.
        /// </summary>
        private static void CallOnNavigateTo(FrameworkElement view)
        {
            switch (view.DataContext)
            {
                case INavigateAwareAsync navigateAwareAsync:
                    navigateAwareAsync.OnNavigateTo(null);
                    break;
                case INavigateAware navigateAware:
                    navigateAware.OnNavigateTo(null);
                    break;
                case INavigateAwareExtended navigateAwareExtended:
                    navigateAwareExtended.OnNavigateTo();
                    break;
            }
        }

        private static async Task CallOnNavigateFromAsync(FrameworkElement view, NavigationToViewEnum destinationMode)
        {
            switch (view?.DataContext)
            {
                case INavigateAwareAsync navigateAwareAsync:
                    await navigateAwareAsync.OnNavigateFromAsync().KeepContext();
                    break;
                case INavigateAware navigateAware:
                    navigateAware.OnNavigateFrom();
                    break;
                case INavigateAwareExtended navigateAwareExtended:
                    navigateAwareExtended.OnNavigateFrom(destinationMode);
                    break;
            }
        }

        private void OnShowWebScreen(WebScreenType type)
        {
            IView view = type == WebScreenType.Referral
                ? _navigationFactory.GetReferralPageView()
                : _navigationFactory.GetMembershipPageView();
            WebViewChanged?.Invoke(view);
        }

        /// <summary>
        /// Buy opens the account site's purchase page for the user in the web browser; nothing is
        /// bought in the program.
        /// </summary>
        private void OnShowPurchase()
        {
            UrlManager.OpenUrl(_evderiaAPIHelper.GetPurchaseUrl(_licenseChecker.GetUserToken()));
        }

        /// <summary>
        /// The extensions shop page (the membership page when asked for) is shown over the content.
        /// </summary>
        private void OnShowExtensionsShop(bool isMembership)
        {
            WebViewChanged?.Invoke(isMembership
                ? _navigationFactory.GetMembershipPageView()
                : _navigationFactory.GetExtensionsShopView());
        }

        private void RaiseStripeViewModelChanged(object stripeViewModel)
        {
            if (_currentStripeViewModel != stripeViewModel)
            {
                _currentStripeViewModel = stripeViewModel;
                CurrentStripeViewModelChanged?.Invoke(stripeViewModel);
            }
        }
    }
}
