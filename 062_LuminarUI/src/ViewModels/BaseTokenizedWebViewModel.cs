/*
 * Builds and rebuilds an embedded web page that can load with or without a user token. Navigating
 * in calls InitializeWebViewAsync. Under a one-permit semaphore, it checks connectivity, resolves
 * a token and asks the subclass for browser settings and a page URL. It then creates a
 * ResponsiveWebViewModel and subscribes the subclass's web client to token refreshes. Account
 * changes and the refresh command reach the same method with a forced token refresh, which
 * discards the current web view first. Subclasses supply PageUrl, WebClient and CreateWebSettings,
 * and may override DecorateUrl, ResolveTokenAsync, SendsTokenHeader and OnBeforeDisposeAsync.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Prism.Commands;
using Common.Core.Interfaces;
using Common.MVVM;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces;
using Common.WebBrowser.ViewModels;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.WebBrowser.Logics;
using Common.Web.DataModels;
using Common.Web.Interfaces;

namespace Luminar.UI.ViewModels;

public abstract class BaseTokenizedWebViewModel : ObservableItem, INavigateAwareAsync
{
    private readonly IInternetConnectionMonitor _connectionMonitor;
    private readonly IDispatcher _dispatcher;
    private readonly IWebViewTokenProvider _tokenProvider;
    private readonly IWebViewTokenRefresher _tokenRefresher;

    /// <summary>
    /// Starts as true and only becomes false after a connectivity check, or when a discarded web
    /// view had reported itself offline.
    /// </summary>
    private bool _isConnected = true;
    private ResponsiveWebViewModel _webViewModel;
    /// <summary>
    /// One permit, so concurrent InitializeWebViewAsync calls run one at a time and cannot both
    /// build a web view.
    /// </summary>
    private readonly SemaphoreSlim _initializeLock = new(1, 1);
    /// <summary>
    /// Set when the last build got no token; RefreshAsync then rebuilds with a forced token refresh
    /// instead of just reloading the page.
    /// </summary>
    private bool _isTokenlessSession;
    /// <summary>
    /// Makes RefreshAsync return early while a previous refresh is still awaiting.
    /// </summary>
    private bool _isRefreshing;
    private DelegateCommand _refreshCommand;

    protected BaseTokenizedWebViewModel(
        IInternetConnectionMonitor connectionMonitor,
        IDispatcher dispatcher,
        ISpecialWebHelper specialWebHelper,
        IWebViewTokenProvider tokenProvider,
        IWebViewTokenRefresher tokenRefresher)
    {
        _connectionMonitor = connectionMonitor;
        _dispatcher = dispatcher;
        SpecialWebHelper = specialWebHelper;
        _tokenProvider = tokenProvider;
        _tokenRefresher = tokenRefresher;
    }

    protected abstract string PageUrl { get; }
    protected abstract IMedusaTokenRefreshClient WebClient { get; }

    protected ISpecialWebHelper SpecialWebHelper { get; }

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

    /// <summary>
    /// Created on first access and reused afterwards.
    /// </summary>
    public DelegateCommand RefreshCommand => _refreshCommand ??= new DelegateCommand(OnRefreshCommand);

    /// <summary>
    /// When false, the token still goes into the URL through GetPersonalizedUrl but is not passed
    /// to the web view as medusaToken.
    /// </summary>
    protected virtual bool SendsTokenHeader => true;

    protected abstract WebBrowserSettingsBase CreateWebSettings();

    /// <summary>
    /// Applied to the final URL, personalized or not; the default returns it unchanged.
    /// </summary>
    protected virtual string DecorateUrl(string url) => url;

    /// <summary>
    /// A null or empty result from either call makes InitializeWebViewAsync load the plain PageUrl
    /// and mark the session tokenless.
    /// </summary>
    protected virtual Task<string> ResolveTokenAsync(bool forceTokenRefresh) =>
        forceTokenRefresh ? _tokenProvider.RefreshTokenAsync() : _tokenProvider.GetTokenAsync();

    public virtual Task OnNavigateToAsync() => InitializeWebViewAsync(false);

    public async Task RefreshForAccountChangeAsync() => await InitializeWebViewAsync(true);

    /// <summary>
    /// Drops the web view without building a new one; the next OnNavigateToAsync finds WebViewModel
    /// null and builds again.
    /// </summary>
    public void ResetForConnectionLoss()
    {
        WebViewModel?.DetachConnectionMonitor();
        WebViewModel = null;
    }

    protected virtual async Task InitializeWebViewAsync(bool forceTokenRefresh)
    {
        // Fast path without the lock: with a view present and no forced refresh, only the
        // monitor's cached connection state is copied to this object and the view.
        if (WebViewModel is not null && !forceTokenRefresh)
        {
            IsConnected = _connectionMonitor.IsConnected;
            WebViewModel.IsConnected = IsConnected;
            return;
        }

        await _initializeLock.WaitAsync();
        try
        {
            // Checked again after the lock is taken, since another caller may have built the view
            // while this one waited.
            if (WebViewModel is not null && !forceTokenRefresh)
            {
                IsConnected = _connectionMonitor.IsConnected;
                WebViewModel.IsConnected = IsConnected;
                return;
            }
            
            // On a forced rebuild, an offline flag on the old view is carried into IsConnected
            // before the view is detached from the monitor and dropped.
            if (forceTokenRefresh && WebViewModel is not null)
            {
                if (!WebViewModel.IsConnected)
                    IsConnected = false;

                WebViewModel.DetachConnectionMonitor();
                WebViewModel = null;
            }

            // Fresh connectivity check; when offline the method returns with WebViewModel still
            // null, so a later navigation or refresh builds it.
            IsConnected = await _connectionMonitor.UpdateIsInternetConnectionAvailableAsync();
            if (!IsConnected)
                return;

            var token = await ResolveTokenAsync(forceTokenRefresh);
            // Example: a token of "" gives isAuthenticated false, the browser loads
            // DecorateUrl(PageUrl), and _isTokenlessSession becomes true.
            var isAuthenticated = !string.IsNullOrEmpty(token);
            _isTokenlessSession = !isAuthenticated;

            var settings = CreateWebSettings();
            settings.BrowserUri = DecorateUrl(isAuthenticated
                ? _tokenProvider.GetPersonalizedUrl(PageUrl, token)
                : PageUrl);

            WebViewModel = new ResponsiveWebViewModel(
                settings,
                SpecialWebHelper,
                _connectionMonitor,
                _dispatcher,
                medusaToken: isAuthenticated && SendsTokenHeader ? token : null);
            
            // Callbacks read WebViewModel when they run, so a refresh that arrives after the view
            // was dropped is ignored; Subscribe is called again on every build.
            _tokenRefresher.Subscribe(
                WebClient,
                refreshedToken => WebViewModel?.RefreshMedusaToken(refreshedToken),
                onFailed: () => WebViewModel?.FailMedusaTokenRefresh());
        }
        finally
        {
            // Released in finally so a failure while resolving the token or creating settings does
            // not block later initializations.
            _initializeLock.Release();
        }
    }

    /// <summary>
    /// Leaving only runs the subclass hook and keeps the web view, so returning later takes the
    /// fast path.
    /// </summary>
    public virtual Task OnNavigateFromAsync() => OnBeforeDisposeAsync();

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
            // Rebuilds with a freshly refreshed token when there is no view, either connection
            // flag is false, or the last session had no token.
            if (WebViewModel is null || !WebViewModel.IsConnected || !IsConnected || _isTokenlessSession)
            {
                await InitializeWebViewAsync(forceTokenRefresh: true);
                return;
            }

            // Otherwise keeps the current token and URL, updates the view's connection flag and
            // reloads the page.
            WebViewModel.IsConnected = await _connectionMonitor.UpdateIsInternetConnectionAvailableAsync();
            WebViewModel.ReloadPage();
        }
        finally
        {
            _isRefreshing = false;
        }
    }

    protected virtual Task OnBeforeDisposeAsync() => Task.CompletedTask;
}
