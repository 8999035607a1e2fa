/*
 * Hosts the web-based account sign-in page in an embedded browser and passes what the page reports
 * on to the account manager and an AccountLoginModel. Each navigation to the view builds a new
 * WebViewModel aimed at the login URL, starts a network check and begins waiting for an external
 * login, neither of which is awaited. Leaving the view cancels the wait, deletes the cookies the
 * helper does not keep, and disposes the browser. The browser settings are built with this
 * instance as their ILoginWebClient. Going back inside the page deletes every cookie and rebuilds
 * the browser.
 */
using System.Threading.Tasks;
using System.Windows;

using Common.Core.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Common.Errors;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Localizer.Helpers;
using Common.Login.DataModels;
using Common.Login.Interfaces;
using Common.Login.Models;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Common.WebBrowser.Helpers;

using Prism.Commands;

using Unity;

namespace Luminar.UI.ViewModels.Account
{
    public class AccountLoginViewModel : EvderiaBaseWebViewModel, INavigateAware, ILoginWebClient
    {
        private readonly EvderiaAPIHelper _evderiaAPIHelper;
        private readonly AccountLoginModel _model;
        private readonly ICefHelper _cefHelper;
        private readonly ISpecialWebHelper _specialWebHelper;
        private readonly IInternetConnectionMonitor _connectionMonitor;
        private readonly IAccountManager _accountManager;
        private readonly IApplicationInfo _applicationInfo;
        private readonly IDispatcher _dispatcher;
        /// <summary>
        /// Translated once per view model instance and handed to the base class through
        /// OfflineErrorMessage.
        /// </summary>
        private readonly string _offlineLoginMessage = TranslatorExtension.Translate("To login into Evderia Account, please connect your device to the Internet.");

        private DelegateCommand _closeCommand;

        [InjectionConstructor]
        public AccountLoginViewModel(IAccountManager accountManager,
                                     EvderiaAPIHelper evderiaAPIHelper,
                                     IDialogCreator dialogCreator,
                                     ICefHelper cefHelper,
                                     IApplicationInfo applicationInfo,
                                     IDispatcher dispatcher,
                                     ISpecialWebHelper specialWebHelper,
                                     IInternetConnectionMonitor connectionMonitor)
            : base(accountManager, dialogCreator)
        {
            // The result is discarded, and the call is made only for its check on the argument.
            accountManager.OrThrowIfNull(nameof(accountManager));
            _evderiaAPIHelper = evderiaAPIHelper.OrThrowIfNull(nameof(evderiaAPIHelper));
            _cefHelper = cefHelper;
            _specialWebHelper = specialWebHelper;
            _connectionMonitor = connectionMonitor;

            // The settings receive this instance as their ILoginWebClient, which connects them to
            // GetUserData, InitUserData, CheckEmail and ContinueTrial.
            WebBrowserSettings = new LoginWebSettings(this);
            _model = new AccountLoginModel(accountManager);
            _accountManager = accountManager;
            _applicationInfo = applicationInfo;
            _dispatcher = dispatcher;

            InitDefaultWebBrowserSettings();
        }

        public DelegateCommand CloseCommand => _closeCommand ?? (_closeCommand = new DelegateCommand(CloseCommandExecute));

        protected override string OfflineErrorMessage => _offlineLoginMessage;

        public void GetUserData(string param)
        {
            _model.Login(param);
        }

        public void InitUserData(string param)
        {
            _accountManager.InitUserData(param);
            // Navigation is switched off once user data is initialized, and OnNavigateBack
            // switches it back on before rebuilding the browser.
            WebViewModel.SetNavigationSetting(false);
        }

        public void CheckEmail(string param)
        {
            // The param is ignored, so any call finishes the password change.
            _model.FinishPasswordChange();
        }

        void Common.Core.Interfaces.INavigateAware.OnNavigateTo(Common.Core.Interfaces.IImageDocument document) => OnNavigateTo();

        public void OnNavigateTo()
        {
            RecreateTroubleshootCancellationToken();
            InitWebViewModel();
            // Both tasks run without being awaited so navigation returns at once. The network
            // check logs its errors, while the external-login wait uses plain DontAwait.
            CheckNetworkConnectionAsync().DontAwaitLogError();
            WaitForExternalLogin().DontAwait();
        }

        private async Task WaitForExternalLogin()
        {
            // When the wait reports success, the main window is brought to the front. The
            // null-conditional calls skip this when there is no current application or main
            // window.
            if (await AccountManager.WaitForExternalLogin())
            {
                Application.Current?.MainWindow?.Activate();
            }
        }

        public void OnNavigateFrom()
        {
            CancelTroubleshootCancellationToken();
            // Cookies are cleared on leaving, except those the helper keeps for the Evderia
            // account.
            _cefHelper.DeleteAllExceptEvderiaCookiesAsync().DontAwaitLogError();
            // The browser is disposed on every exit and rebuilt by InitWebViewModel on the next
            // OnNavigateTo, so no instance is reused across visits.
            WebViewModel.DisposeBrowser();
            // Stops the wait that WaitForExternalLogin started in OnNavigateTo.
            AccountManager.CancelExternalLoginWaiting();
        }

        private void InitWebViewModel()
        {
            IsTopBarVisible = true;
            WebViewModel = new Common.WebBrowser.ViewModels.WebViewModel(WebBrowserSettings, _specialWebHelper, _connectionMonitor, _dispatcher);
            // Each rebuild subscribes a new WebViewModel.
            WebViewModel.CanGoBackUpdated += OnCanGoBackUpdated;
            WebViewModel.NavigateBackRequested += OnNavigateBack;
            NavigateToInitialUrl();
        }

        public void OnNavigateBack()
        {
            // All cookies are deleted here, unlike OnNavigateFrom, so the rebuilt page starts
            // without a session. The handlers are detached from the old instance before it is
            // disposed, so it no longer calls back into this view model.
            _cefHelper.DeleteAllCookies();
            WebViewModel.SetNavigationSetting(true);
            WebViewModel.CanGoBackUpdated -= OnCanGoBackUpdated;
            WebViewModel.NavigateBackRequested -= OnNavigateBack;
            WebViewModel.DisposeBrowser();
            InitWebViewModel();
        }

        public override string GetInitialWebUrl()
        {
            return _evderiaAPIHelper.GetAccountLoginUrl();
        }

        public void CloseCommandExecute()
        {
            // CanNavigateBack comes from the base class. When it is true, Close logs in again with
            // the initial user data instead of closing the browser window.
            if (CanNavigateBack)
            {
                _accountManager.LoginWithInitialUserData();
            }
            else
            {
                WebViewModel.CloseWindow();
            }
        }

        public void ContinueTrial(string param)
        {
            // Only text that parses to false declines. Null, "" and non-boolean text all count as
            // confirmed: "false" gives false, while "", "yes" and "True" give true. Since the call
            // is made only when isConfirmed is true, it always passes true.
            var isConfirmed = string.IsNullOrEmpty(param) || !bool.TryParse(param, out var isChecked) || isChecked;
            if (isConfirmed)
                _accountManager.ContinueTrial(isConfirmed);
        }
    }
}
