using System;
using System.Collections.Generic;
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
        private IReadOnlyList<string> _installedProducts;

        /// <summary>
        /// Tell the page that an asset's download finished, or failed (the asset's id).
        /// </summary>
        public Action<string> AssetDownloadFinished;
        public Action<string> AssetDownloadFailed;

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

        /// <summary>
        /// The installed extensions, as the page is told them.
        /// </summary>
        public IReadOnlyList<string> InstalledProducts
        {
            get => _installedProducts;
            private set => SetProperty(ref _installedProducts, value);
        }

        public void SetInstalledProducts(IReadOnlyList<string> installedProducts)
        {
            InstalledProducts = installedProducts;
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
