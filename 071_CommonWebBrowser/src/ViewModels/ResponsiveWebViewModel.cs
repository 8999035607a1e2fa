using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces;
using Common.Web.Interfaces;

namespace Common.WebBrowser.ViewModels
{
    /// <summary>
    /// A web page opened for the signed-in account: its requests carry the account token, which the
    /// page can have refreshed.
    /// </summary>
    public class ResponsiveWebViewModel : WebViewModel
    {
        private string _medusaToken;
        private bool _isPageLoading = true;

        public ResponsiveWebViewModel(IWebBrowserSettings settings,
                                      ISpecialWebHelper specialWebHelper,
                                      IInternetConnectionMonitor connectionMonitor,
                                      IDispatcher dispatcher,
                                      string medusaToken)
            : base(settings, specialWebHelper, connectionMonitor, dispatcher)
        {
            _medusaToken = medusaToken;
        }

        /// <summary>
        /// The token sent with the page's requests; null when none is sent.
        /// </summary>
        public string MedusaToken
        {
            get => _medusaToken;
            private set => SetProperty(ref _medusaToken, value);
        }

        /// <summary>
        /// Whether the page is still loading; the browser that shows it tells when it has loaded.
        /// </summary>
        public bool IsPageLoading
        {
            get => _isPageLoading;
            set => SetProperty(ref _isPageLoading, value);
        }

        public void RefreshMedusaToken(string token)
        {
            MedusaToken = token;
        }

        /// <summary>
        /// No fresh token could be had: the old one is no longer sent.
        /// </summary>
        public void FailMedusaTokenRefresh()
        {
            MedusaToken = null;
        }
    }
}
