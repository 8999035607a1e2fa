/*
 * Concrete web page shown when a subscription is overdue. The constructor creates settings bound
 * to this instance, empties their lists, builds the WebViewModel from them and subscribes to its
 * back-navigation updates. OnNavigateTo renews the troubleshoot token, shows the top bar, loads
 * the overdue-subscription URL and starts the connection check without awaiting it, logging its
 * errors. OnNavigateFrom cancels any pending troubleshooting dialog. Both opening a link
 * externally and closing the popup unlock navigation and switch to the first activated view.
 */
using Common.Core.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Helpers;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Logics;
using Common.Login.DataModels;
using Common.Login.Interfaces;
using Common.MVVM;
using Common.WebBrowser.ViewModels;
using Common.Web.Helpers;
using Common.Web.Licensing;
using Luminar.DAM.Core.Settings;
using Unity;
using Common.Web.Interfaces;

namespace Luminar.UI.ViewModels.Account
{
    public class SubscriptionOverdueViewModel : EvderiaBaseWebViewModel, Common.Core.Interfaces.INavigateAware, ISubscriptionOverdueWebClient
    {
        private readonly IApplicationInfo _applicationInfo;
        private readonly ILicenseChecker _licenseChecker;
        private readonly INavigationModel _navigationModel;
        private readonly INavigationManager _navigationManager;
        private readonly IOnlineUrls _onlineUrls;
        private readonly EvderiaAPIHelper _evderiaAPIHelper;

        protected override string OfflineErrorMessage => DefaultOfflineErrorMessage;

        [InjectionConstructor]
        public SubscriptionOverdueViewModel(IAccountManager accountManager,
                                            EvderiaAPIHelper evderiaAPIHelper,
                                            IDialogCreator dialogCreator, 
                                            IApplicationInfo applicationInfo, 
                                            IOnlineUrls onlineUrls,
                                            ILicenseChecker licenseChecker,
                                            INavigationModel navigationModel,
                                            INavigationManager navigationManager,
                                            ISpecialWebHelper specialWebHelper,
                                            IInternetConnectionMonitor connectionMonitor,
                                            IDispatcher dispatcher)
            : base(accountManager , dialogCreator)
        {
            // Only this dependency is null-checked here; the base constructor checks
            // accountManager and dialogCreator, and the rest are stored as given.
            _evderiaAPIHelper = evderiaAPIHelper.OrThrowIfNull(nameof(evderiaAPIHelper));

            // Order matters: the settings must exist before InitDefaultWebBrowserSettings writes
            // into them and before the WebViewModel is built from them.
            WebBrowserSettings = new SubscriptionOverdueWebSettings(this);
            InitDefaultWebBrowserSettings();
            WebViewModel = new WebViewModel(WebBrowserSettings, specialWebHelper, connectionMonitor, dispatcher);
            // Keeps CanNavigateBack and NavigationBackCommand in step with the browser's history.
            WebViewModel.CanGoBackUpdated += OnCanGoBackUpdated;

            _applicationInfo = applicationInfo;
            _licenseChecker = licenseChecker;
            _navigationModel = navigationModel;
            _navigationManager = navigationManager;
            _onlineUrls = onlineUrls;
        }

        /// <summary>
        /// The document argument is ignored; both entry points run the same sequence.
        /// </summary>
        void Common.Core.Interfaces.INavigateAware.OnNavigateTo(Common.Core.Interfaces.IImageDocument document) => OnNavigateTo();

        public void OnNavigateTo()
        {
            // Must come before CheckNetworkConnectionAsync, which reads the token this creates.
            RecreateTroubleshootCancellationToken();

            IsTopBarVisible = true;

            NavigateToInitialUrl();

            // Not awaited, so navigation to the page is not held up by the offline check; any
            // exception is logged.
            CheckNetworkConnectionAsync().DontAwaitLogError();
        }

        public void OnNavigateFrom()
        {
            CancelTroubleshootCancellationToken();
        }

        public override string GetInitialWebUrl()
        {
            return _onlineUrls.ExistOverdueSubscription;
        }

        public override void OpenUrlInWebBrowser(string url)
        {
            string userSubscriptionToken = _licenseChecker.GetUserToken();

            // The external URL combines the requested URL with the user's license token.
            string getOverdueSubscriptionUrl = _evderiaAPIHelper.GetOverdueSubscriptionUrl(url, userSubscriptionToken);

            base.OpenUrlInWebBrowser(getOverdueSubscriptionUrl);

            // After the link opens, the app leaves the overdue page.
            SetFirstActivatedView();

            // Sets the stored DAM setting LaunchNumberAfterOverdueShowed back to 0 once a link has
            // been followed.
            SettingsProvider.DAMSettings.LaunchNumberAfterOverdueShowed = 0;
        }

        /// <summary>
        /// This parameterless overload differs from the base ClosePopup(string), which closes the
        /// web view. This one only unlocks navigation and moves to the first activated view.
        /// </summary>
        public void ClosePopup()
        {
            SetFirstActivatedView();
        }

        private void SetFirstActivatedView()
        {
            // Unlocks navigation before switching to the first activated view.
            _navigationManager.UnLockByLicense();

            _navigationModel.SetFirstActivatedView();
        }
    }
}
