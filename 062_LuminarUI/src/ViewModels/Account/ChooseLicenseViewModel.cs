/*
 * Shows a license-selection page for the signed-in user and passes its callbacks straight to the
 * account manager, with no intermediate model. The page URL is built from the account manager's
 * soc token and loaded on a visit only when a network is available. Otherwise the browser keeps
 * whatever it showed before. Going back in the page signs out first, and Close logs in again with
 * the same soc token. The WebViewModel is built once in the constructor and is shared by all
 * visits.
 */
using System.Collections.Generic;

using Common.Core.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Login.DataModels;
using Common.Login.Interfaces;
using Common.MVVM;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Common.WebBrowser.ViewModels;

using Prism.Commands;

using Unity;

namespace Luminar.UI.ViewModels.Account
{
    public class ChooseLicenseViewModel : ObservableItem, INavigateAware, ILoginWebClient
    {
        private readonly ILicenseChecker _licenseChecker;
        private readonly ISpecialWebHelper _specialWebHelper;
        private WebViewModel _webViewModel;
        private IWebBrowserSettings _webBrowserSettings;
        private readonly EvderiaAPIHelper _evderiaAPIHelper;
        private readonly IAccountManager _accountManager;
        private DelegateCommand _closeCommand;
        private IApplicationInfo _applicationInfo;

        public WebViewModel WebViewModel
        {
            get => _webViewModel;
            private set => SetProperty(ref _webViewModel, value);
        }

        public DelegateCommand CloseCommand => _closeCommand ?? (_closeCommand = new DelegateCommand(CloseCommandExecute));

        [InjectionConstructor]
        public ChooseLicenseViewModel(IAccountManager accountManager, 
                                      ILicenseChecker licenseChecker,
                                      EvderiaAPIHelper evderiaAPIHelper, 
                                      ISpecialWebHelper specialWebHelper,
                                      IApplicationInfo applicationInfo,
                                      IInternetConnectionMonitor connectionMonitor,
                                      IDispatcher dispatcher)
        {
            _licenseChecker = licenseChecker;
            _specialWebHelper = specialWebHelper;
            accountManager.OrThrowIfNull(nameof(accountManager));
            _accountManager = accountManager;
            _evderiaAPIHelper = evderiaAPIHelper.OrThrowIfNull(nameof(evderiaAPIHelper));
            
            // The settings take this instance as their ILoginWebClient and receive empty lists
            // before the WebViewModel is built from them.
            _webBrowserSettings = new LoginWebSettings(this);
            _applicationInfo = applicationInfo;
            InitDefaultWebBrowserSettings();
            WebViewModel = new WebViewModel(_webBrowserSettings, _specialWebHelper, connectionMonitor, dispatcher);
        }
        
        public void OpenWebview(string url)
        {
            WebViewModel.OpenWebview(url);
        }

        public void ClosePopup(string param)
        {
            WebViewModel.CloseWebview(param);
        }

        public void GetUserData(string param)
        {
            // Unlike AccountLoginViewModel, page user data goes straight to the account manager's
            // Login.
            _accountManager.Login(param);
        }

        public void ContinueTrial(string param)
        {
            // Only text that parses to false declines, while null, "" or non-boolean text confirm,
            // so the account manager always receives true.
            var isConfirmed = string.IsNullOrEmpty(param) || !bool.TryParse(param, out var isChecked) || isChecked;
            if (isConfirmed)
                _accountManager.ContinueTrial(isConfirmed);
        }

        public void SignOut()
        {
            _accountManager.SignOut();
        }

        public void InitUserData(string param)
        {
            // Unlike the login view, the browser's navigation setting is left unchanged here.
            _accountManager.InitUserData(param);
        }

        public void CheckEmail(string param)
        {
            // skip
        }

        public void GetWindowSize(string param)
        {
            Common.Web.DataModels.EvderiaAccount.CallbackSizeDataModel sizeDataModel = EvderiaAPIHelper.GetSizeDataModel(param);

            WebViewModel.SetBrowserSize(sizeDataModel.Width, sizeDataModel.Height);
        }

        public void OpenUrlInWebBrowser(string url)
        {
            Common.Infrastructure.Logics.UrlManager.OpenUrl(url, false, false);
        }

        public void NavigateBack()
        {
            // Sign-out happens before the browser goes back, so the previous page is reached with
            // the session already ended.
            _accountManager.SignOut();
            WebViewModel.NavigateBack();
        }

        public void OnNavigateFrom()
        {
        }

        void Common.Core.Interfaces.INavigateAware.OnNavigateTo(Common.Core.Interfaces.IImageDocument document) => OnNavigateTo();

        public void OnNavigateTo()
        {
            // An offline visit does nothing at all: the URL is unchanged and there is no fallback
            // action.
            if (_specialWebHelper.IsNetworkAvailable())
            {
                WebViewModel.BrowserUri = GetWebUrl();
            }
        }

        private void InitDefaultWebBrowserSettings()
        {
            _webBrowserSettings.JavaScriptList = new List<string>();
            _webBrowserSettings.HostsListToOpenInExternalBrowser = new List<string>();
        }

        private string GetWebUrl()
        {
            // The soc token is read on every call, so the URL uses the token current at the time
            // of the visit.
            return _evderiaAPIHelper.GetLicensesListUrl(_accountManager.GetSocToken());
        }

        public void CloseCommandExecute()
        {
            // Close does not just dismiss the view. It logs in again with the current soc token,
            // passing false as the second argument.
            _accountManager.LoginByToken(_accountManager.GetSocToken(), false);
        }
    }

}
