/*
 * Shows the activation and trial web page in an embedded browser and forwards the page's trial,
 * sign-out and license-update requests to an ActivationModel. Unlike the login view, a single
 * WebViewModel is built in the constructor and kept for the view model's lifetime. Each visit
 * renews the troubleshooting token, loads the initial URL again and checks the network in the
 * background. The initial URL carries the user token from the license checker.
 */
using Common.Core.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces;
using Common.Localizer.Helpers;
using Common.Login.DataModels;
using Common.Login.Interfaces;
using Common.Login.Models;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Common.WebBrowser.ViewModels;

using Unity;

namespace Luminar.UI.ViewModels.Account
{
    public class ActivationViewModel : EvderiaBaseWebViewModel, INavigateAware, IActivationWebClient
    {
        private readonly IApplicationInfo _applicationInfo;
        private readonly ILicenseChecker _licenseChecker;
        private readonly EvderiaAPIHelper _evderiaAPIHelper;
        private ActivationModel _model;
        private readonly string _offlineTrialMessage = TranslatorExtension.Translate("To use the trial version of Luminar, please connect your device to the Internet.");

        [InjectionConstructor]
        public ActivationViewModel(IAccountManager accountManager, 
                                   EvderiaAPIHelper evderiaAPIHelper, 
                                   IDialogCreator dialogCreator,
                                   IApplicationInfo applicationInfo,
                                   ILicenseChecker licenseChecker,
                                   ISpecialWebHelper specialWebHelper,
                                   IInternetConnectionMonitor connectionMonitor,
                                   IDispatcher dispatcher)
            : base(accountManager, dialogCreator)
        {
            _evderiaAPIHelper = evderiaAPIHelper.OrThrowIfNull(nameof(evderiaAPIHelper));
            // The settings take this instance and receive their defaults before the WebViewModel
            // is constructed from them.
            WebBrowserSettings = new ActivationWebSettings(this);
            _model = new ActivationModel(accountManager);
            InitDefaultWebBrowserSettings();
            WebViewModel = new WebViewModel(WebBrowserSettings, specialWebHelper, connectionMonitor, dispatcher);
            // Subscribed once, because this class never recreates the browser.
            WebViewModel.CanGoBackUpdated += OnCanGoBackUpdated;
            _applicationInfo = applicationInfo;
            _licenseChecker = licenseChecker;
        }

        protected override string OfflineErrorMessage => _offlineTrialMessage;

        void Common.Core.Interfaces.INavigateAware.OnNavigateTo(Common.Core.Interfaces.IImageDocument document) => OnNavigateTo();

        public void OnNavigateTo()
        {
            RecreateTroubleshootCancellationToken();
            IsTopBarVisible = true;
            NavigateToInitialUrl();
            CheckNetworkConnectionAsync().DontAwaitLogError();
        }

        public void OnNavigateFrom()
        {
            // Only the token is cancelled, and the browser stays alive for the next visit.
            CancelTroubleshootCancellationToken();
        }

        public void ContinueTrial(string param)
        {
            // Same rule as the login view: only text that parses to false declines, while null, ""
            // or "abc" confirm. As a result the model is only ever called with true.
            var isConfirmed = string.IsNullOrEmpty(param) || !bool.TryParse(param, out var isChecked) || isChecked;
            if (isConfirmed)
                _model.ContinueTrial(isConfirmed);
        }

        public void SignOut()
        {
            _model.SignOut();
        }

        public void UpdateLicense(string userDataJson)
        {
            // The JSON from the page is handed on as a string, and the model parses it.
            _model.UpdateLicense(userDataJson);
        }

        public override string GetInitialWebUrl()
        {
            // The token is read on every call rather than cached, so each visit builds the URL
            // with the current token.
            string accessToken = _licenseChecker.GetUserToken();
            return _evderiaAPIHelper.GetActivationViewUrl(accessToken);
        }
    }
}
