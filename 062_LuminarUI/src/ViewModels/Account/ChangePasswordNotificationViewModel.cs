/*
 * Shows a change-password notice as a web page. The password change is finished through
 * ChangePasswordNotificationModel when the page calls CheckEmail, or at once when no network is
 * available. The class implements ILoginWebClient but leaves the login, trial and sign-out
 * callbacks empty. The callbacks that do work cover popups, window sizing, external links and back
 * navigation. The browser is created once in the constructor, and each visit either reloads it or
 * points it at a change-password URL built from the current user token.
 */
using System.Collections.Generic;

using Common.Core.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Login.DataModels;
using Common.Login.Interfaces;
using Common.Login.Models;
using Common.MVVM;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Common.WebBrowser.ViewModels;

using Unity;

namespace Luminar.UI.ViewModels.Account
{
    public class ChangePasswordNotificationViewModel : ObservableItem, INavigateAware, ILoginWebClient
    {
        private readonly ILicenseChecker _licenseChecker;
        private readonly ISpecialWebHelper _specialWebHelper;
        private WebViewModel _webViewModel;
        private IWebBrowserSettings _webBrowserSettings;
        private readonly ChangePasswordNotificationModel _model;
        private readonly EvderiaAPIHelper _evderiaAPIHelper;

        public WebViewModel WebViewModel
        {
            get => _webViewModel;
            private set => SetProperty(ref _webViewModel, value);
        }

        [InjectionConstructor]
        public ChangePasswordNotificationViewModel(IAccountManager accountManager, 
                                                   ILicenseChecker licenseChecker,
                                                   EvderiaAPIHelper evderiaAPIHelper, 
                                                   ISpecialWebHelper specialWebHelper,
                                                   IInternetConnectionMonitor connectionMonitor,
                                                   IDispatcher dispatcher)
        {
            _licenseChecker = licenseChecker;
            _specialWebHelper = specialWebHelper;
            // The result is discarded and the call is made only for its check. The model below
            // receives the parameter itself.
            accountManager.OrThrowIfNull(nameof(accountManager));

            _evderiaAPIHelper = evderiaAPIHelper.OrThrowIfNull(nameof(evderiaAPIHelper));
            
            _model = new ChangePasswordNotificationModel(accountManager);
            _webBrowserSettings = new LoginWebSettings(this);
            // This must run after the settings exist and before the WebViewModel is built, because
            // it fills the lists on _webBrowserSettings that the WebViewModel receives. Both lists
            // start empty.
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

        /// <summary>
        /// Empty in this view: the user data sent by the page is not used.
        /// </summary>
        public void GetUserData(string param)
        {
            // skip
        }

        public void InitUserData(string param)
        {
            // skip
        }

        public void CheckEmail(string param)
        {
            _model.FinishPasswordChange();
        }

        public void GetWindowSize(string param)
        {
            // The static helper turns param into a width and height, and these are applied to the
            // browser so the page sets its own window size.
            Common.Web.DataModels.EvderiaAccount.CallbackSizeDataModel sizeDataModel = EvderiaAPIHelper.GetSizeDataModel(param);

            WebViewModel.SetBrowserSize(sizeDataModel.Width, sizeDataModel.Height);
        }

        public void OpenUrlInWebBrowser(string url)
        {
            Common.Infrastructure.Logics.UrlManager.OpenUrl(url, false, false);
        }

        public void NavigateBack()
        {
            WebViewModel.NavigateBack();
        }

        public void OnNavigateFrom()
        {
        }

        void Common.Core.Interfaces.INavigateAware.OnNavigateTo(Common.Core.Interfaces.IImageDocument document) => OnNavigateTo();

        public void OnNavigateTo()
        {
            // When offline, the page is not loaded and the password change is finished directly.
            if (_specialWebHelper.IsNetworkAvailable())
            {
                string url = GetWebUrl();
                // If the browser already shows this exact URL, it is reloaded instead of being
                // assigned again, so a repeat visit still refreshes the page.
                if (WebViewModel.BrowserUri == url)
                {
                    WebViewModel.ReloadPage();
                }
                else
                {
                    WebViewModel.BrowserUri = url;
                }
            }
            else
            {
                _model.FinishPasswordChange();
            }
        }

        private void InitDefaultWebBrowserSettings()
        {
            _webBrowserSettings.JavaScriptList = new List<string>();
            _webBrowserSettings.HostsListToOpenInExternalBrowser = new List<string>();
        }

        private string GetWebUrl()
        {
            // The token is fetched on every call, so the URL reflects the token current at the
            // time of the visit.
            string accessToken = _licenseChecker.GetUserToken();
            return _evderiaAPIHelper.GetChangePasswordUrl(accessToken);
        }

        public void ContinueTrial(string param)
        {
            // skip
        }

        public void SignOut()
        {
            // skip
        }
    }

}
