/*
 * Hosts the referral web page on its own, without the tokenized base class, and rebuilds the web
 * view on navigation, user change, reconnection and refresh. The URL carries the user token when
 * there is one, plus UTM parameters, but the web view gets no token header. A cover flag stays set
 * from each build until the web view reports that loading has finished. User-change and connection
 * events are run on the dispatcher at background priority. The _isActive flag, set between
 * navigating to and from the page, decides whether those events build a view or only release one.
 */
using System;
using System.Threading.Tasks;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Interfaces;
using Common.MVVM;
using Common.Infrastructure.WebBrowser.Logics;
using Common.Web.DataModels;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Common.WebBrowser.ViewModels;
using Prism.Commands;
using Common.Infrastructure.Logics.Special;
using Common.Core.Interfaces;
using System.ComponentModel;
using System.Windows.Threading;

namespace Luminar.UI.ViewModels;

public class ReferralProgramViewModel : ObservableItem, INavigateAwareAsync
{
    private readonly IInternetConnectionMonitor _connectionMonitor;
    private readonly IDispatcher _dispatcher;
    private readonly ISpecialWebHelper _specialWebHelper;
    private readonly IOnlineUrls _onlineUrls;
    private readonly IReferralWebClient _webClient;
    private readonly ILicenseChecker _licenseChecker;
    private readonly IWebViewTokenProvider _tokenProvider;

    private ResponsiveWebViewModel _webViewModel;
    private bool _isConnected = true;
    /// <summary>
    /// Starts true and is set true again on every build and on leaving; only
    /// OnWebViewModelPropertyChanged clears it.
    /// </summary>
    private bool _isPageCovered = true;
    /// <summary>
    /// True from OnNavigateToAsync until OnNavigateFromAsync.
    /// </summary>
    private bool _isActive;
    private bool _isRefreshing;
    private DelegateCommand _refreshCommand;

    public ResponsiveWebViewModel WebViewModel
    {
        get => _webViewModel;
        private set => SetProperty(ref _webViewModel, value);
    }

    public bool IsConnected
    {
        get => _isConnected;
        private set => SetProperty(ref _isConnected, value);
    }

    public bool IsPageCovered
    {
        get => _isPageCovered;
        private set => SetProperty(ref _isPageCovered, value);
    }

    public DelegateCommand RefreshCommand => _refreshCommand ??= new DelegateCommand(OnRefreshCommand);

    public ReferralProgramViewModel(IInternetConnectionMonitor connectionMonitor,
        IDispatcher dispatcher,
        ISpecialWebHelper specialWebHelper,
        IOnlineUrls onlineUrls,
        IReferralWebClient webClient,
        ILicenseChecker licenseChecker,
        IWebViewTokenProvider tokenProvider)
    {
        _connectionMonitor = connectionMonitor;
        _dispatcher = dispatcher;
        _specialWebHelper = specialWebHelper;
        _onlineUrls = onlineUrls;
        _webClient = webClient;
        _licenseChecker = licenseChecker;
        _tokenProvider = tokenProvider;

        _licenseChecker.UserChanged += OnUserChanged;
        _licenseChecker.UserLogOut += OnUserLogOut;
        _connectionMonitor.ConnectionStatusChanged += OnConnectionStatusChanged;
    }

    public async Task OnNavigateToAsync()
    {
        _isActive = true;
        // Uses the cached status first and builds at once when online; a fresh check runs only
        // when the cached status says offline.
        IsConnected = _connectionMonitor.IsConnected;
        if (IsConnected)
        {
            BuildWebView();
            return;
        }

        IsConnected = await _connectionMonitor.UpdateIsInternetConnectionAvailableAsync();
        if (IsConnected)
            BuildWebView();
        else
            ReleaseWebView();
    }

    public Task OnNavigateFromAsync()
    {
        // Set before release so the next visit starts covered.
        IsPageCovered = true;
        ReleaseWebView();
        _isActive = false;
        return Task.CompletedTask;
    }

    private void BuildWebView()
    {
        var settings = new ReferralWebSettings(_webClient)
        {
            BrowserUri = BuildPageUrl()
        };

        // The page is covered and the old view released, with its handler removed, before the new
        // view exists, so events from the old view cannot uncover the new page.
        IsPageCovered = true;
        ReleaseWebView();
        var webViewModel = new ResponsiveWebViewModel(
            settings,
            _specialWebHelper,
            _connectionMonitor,
            _dispatcher,
            medusaToken: null);
        webViewModel.PropertyChanged += OnWebViewModelPropertyChanged;
        WebViewModel = webViewModel;
    }

    private string BuildPageUrl()
    {
        var token = _licenseChecker.GetUserToken();
        // Example: an empty token gives the plain ReferralUrl; in both cases UTM parameters for
        // the bottom navigation refer-a-friend event are added.
        var url = string.IsNullOrEmpty(token)
            ? _onlineUrls.ReferralUrl
            : _tokenProvider.GetPersonalizedUrl(_onlineUrls.ReferralUrl, token);
        return UrlHelper.AddUtmParams(url, UtmEventsEnum.DAM_NavBottom_ReferToFriend);
    }

    private void ReleaseWebView()
    {
        if (WebViewModel is null)
            return;

        WebViewModel.PropertyChanged -= OnWebViewModelPropertyChanged;
        WebViewModel.DetachConnectionMonitor();
        WebViewModel = null;
    }

    private void OnWebViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only IsPageLoading matters; the first time it reads false the page is uncovered, and it
        // stays uncovered until the next build or leave.
        if (e.PropertyName != nameof(ResponsiveWebViewModel.IsPageLoading))
            return;

        if (sender is ResponsiveWebViewModel webViewModel && webViewModel.IsPageLoading == false)
            IsPageCovered = false;
    }

    private void OnUserChanged(string userName)
    {
        // Empty names are ignored; logout is handled separately by OnUserLogOut.
        if (string.IsNullOrEmpty(userName))
            return;

        RebuildForUserChangeAsync().DontAwaitLogError();
    }

    private void OnUserLogOut()
    {
        // Logout only releases the view; a new one is built on the next navigation, on refresh, or
        // on reconnection while active.
        ReleaseWebView();
    }

    private Task RebuildForUserChangeAsync()
    {
        return _dispatcher.InvokeAsync(() =>
        {
            // _isActive is read when the dispatcher runs this action, not when the event was
            // raised.
            if (_isActive == false)
            {
                ReleaseWebView();
                return;
            }

            BuildWebView();
        }, DispatcherPriority.Background);
    }

    private void OnConnectionStatusChanged(bool isAvailable)
    {
        _dispatcher.InvokeAsync(() =>
        {
            IsConnected = isAvailable;

            // When offline, the view is kept but marked disconnected.
            if (isAvailable == false)
            {
                if (WebViewModel is not null)
                    WebViewModel.IsConnected = false;
                return;
            }

            // When back online, a view is built if the page is active and has none, for example
            // after logout or an offline navigation; otherwise an existing view is marked
            // connected, and an inactive page without a view is left alone.
            if (_isActive && WebViewModel is null)
                BuildWebView();
            else if (WebViewModel is not null)
                WebViewModel.IsConnected = true;
        }, DispatcherPriority.Background).DontAwaitLogError();
    }

    private void OnRefreshCommand()
    {
        RefreshAsync().DontAwaitLogError();
    }

    private async Task RefreshAsync()
    {
        if (_isRefreshing)
            return;

        _isRefreshing = true;
        try
        {
            // With no view, it builds one without checking connectivity first.
            if (WebViewModel is null)
            {
                BuildWebView();
                return;
            }

            IsConnected = await _connectionMonitor.UpdateIsInternetConnectionAvailableAsync();
            WebViewModel.IsConnected = IsConnected;
            
            // Reloads only when online; otherwise the view just shows as disconnected.
            if (IsConnected)
                WebViewModel.ReloadPage();
        }
        finally
        {
            _isRefreshing = false;
        }
    }
}
