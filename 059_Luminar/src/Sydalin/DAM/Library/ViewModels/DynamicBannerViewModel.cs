/*
 * Drives a promotional banner whose content is fetched per launch number and shown only after the
 * view reports that its image loaded. UpdateBanner clears the current state and, once the
 * connection monitor reports a connection, ConfigureBanner asks the API helper for banner data and
 * copies it into the bound properties on the dispatcher. The view then calls LoadSuccessCommand or
 * LoadFailedCommand, and those commands decide visibility. Clicking routes the stored link by its
 * LinkType, either through the event aggregator or the URL opener, and sends analytics.
 * _bannerData is the state shared by every handler, and ResetBanner clears it.
 */
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Events.WebEvents;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Logics.Special;
using Common.Localizer;
using Common.MVVM;
using Common.Web.DataModels;
using Common.Web.Enums;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Prism.Commands;
using Prism.Events;
using Luminar.DAM.Core.Settings;

namespace Sydalin.DAM.Library.ViewModels;

public class DynamicBannerViewModel : ObservableItem
{
    private readonly IEventAggregator _eventAggregator;
    private readonly IDAMSettings _settings;
    private readonly IDynamicBannerApiHelper _marketingBannerApiHelper;
    private readonly IInternetConnectionMonitor _internetConnectionMonitor;
    private readonly IDispatcher _dispatcher;

    private string _subtitle;
    private string _title;
    private string _ctaButtonText;
    private string _imageUrl;
    private bool _isMarketingBannerVisible;
    /// <summary>
    /// Set by CloseBanner and read by OnLoadSuccessCommandExecute, so an image that loads after a
    /// close does not show the banner; ResetBanner sets it back to false.
    /// </summary>
    private bool _isBannerClosed;
    /// <summary>
    /// Holds the last payload returned by the API; the click, show and close handlers read
    /// campaign, link and segment values from it for routing and analytics.
    /// </summary>
    private DynamicBannerData _bannerData;
    private DelegateCommand _openLinkCommand;
    private DelegateCommand _closeBannerCommand;
    private DelegateCommand _loadSuccessCommand;
    private DelegateCommand _loadFailedCommand;

    public string Title
    {
        get => _title;
        set => SetProperty(ref _title, value);
    }

    public string Subtitle
    {
        get => _subtitle;
        set => SetProperty(ref _subtitle, value);
    }

    public string CtaButtonText
    {
        get => _ctaButtonText;
        set => SetProperty(ref _ctaButtonText, value);
    }

    public string ImageUrl
    {
        get => _imageUrl;
        set => SetProperty(ref _imageUrl, value);
    }

    public bool IsDynamicBannerVisible
    {
        get => _isMarketingBannerVisible;
        set => SetProperty(ref _isMarketingBannerVisible, value);
    }

    /// <summary>
    /// Read live from the monitor rather than cached; the constructor and OnConnectionStatusChanged
    /// raise change notification so that bindings read it again.
    /// </summary>
    public bool IsConnected => _internetConnectionMonitor.IsConnected;

    /// <summary>
    /// Each command is created on first access and the same instance is returned afterwards.
    /// </summary>
    public DelegateCommand OpenLinkCommand => _openLinkCommand ??= (_openLinkCommand = new DelegateCommand(OnOpenLinkCommandExecute));
    public DelegateCommand CloseBannerCommand => _closeBannerCommand ??= (_closeBannerCommand = new DelegateCommand(OnCloseBannerCommandExecute));
    public DelegateCommand LoadSuccessCommand => _loadSuccessCommand ??= (_loadSuccessCommand = new DelegateCommand(OnLoadSuccessCommandExecute));
    public DelegateCommand LoadFailedCommand => _loadFailedCommand ??= (_loadFailedCommand = new DelegateCommand(OnLoadFailedCommandExecute));

    public DynamicBannerViewModel(IEventAggregator eventAggregator,
        IDAMSettings settings,
        IDynamicBannerApiHelper marketingBannerApiHelper, 
        IInternetConnectionMonitor internetConnectionMonitor,
        IDispatcher dispatcher)
    {
        _eventAggregator = eventAggregator;
        _settings = settings;
        _marketingBannerApiHelper = marketingBannerApiHelper;
        _internetConnectionMonitor = internetConnectionMonitor;
        _dispatcher = dispatcher;
        RaisePropertyChanged(nameof(IsConnected));

        _internetConnectionMonitor.ConnectionStatusChanged += OnConnectionStatusChanged;

        // Other code triggers a banner refresh by publishing ShowDynamicBanner with a launch
        // number, which goes straight to UpdateBanner.
        eventAggregator.GetEvent<ShowDynamicBanner>().Subscribe(OnShowDynamicBanner);
    }

    private void OnConnectionStatusChanged(bool isConnected)
    {
        RaisePropertyChanged(nameof(IsConnected));
    }

    /// <summary>
    /// Clears the banner first so that stale content never shows while new data is pending, then
    /// fetches either at once or after the next status change that finds the monitor connected.
    /// </summary>
    public void UpdateBanner(int launchNumber)
    {
        ResetBanner();

        if (!_internetConnectionMonitor.IsConnected)
        {
            // Defers the fetch; the launch number is captured by the local function below.
            _internetConnectionMonitor.ConnectionStatusChanged += OnConnected;
        }
        else
        {
            ConfigureBanner(launchNumber).DontAwait();
        }

        return;

        // Ignores status changes that still report offline, and removes itself on the first
        // connected one so that this deferral triggers exactly one fetch.
        void OnConnected(bool isConnected)
        {
            if (_internetConnectionMonitor.IsConnected)
            {
                _internetConnectionMonitor.ConnectionStatusChanged -= OnConnected;
                ConfigureBanner(launchNumber).DontAwait();
            }
        }
    }

    /// <summary>
    /// Keeps the banner hidden throughout; even on success it only fills the properties, and
    /// LoadSuccessCommand later makes it visible.
    /// </summary>
    private async Task ConfigureBanner(int launchNumber)
    {
        _dispatcher?.Invoke(() => IsDynamicBannerVisible = false);

        var result = await _marketingBannerApiHelper.GetDynamicBannerDataResponceAsync(launchNumber);
        // Any status other than OK leaves the properties as ResetBanner left them, so nothing is
        // shown.
        if (result.Status == HttpStatusCode.OK)
        {
            _bannerData = result.Result;

            var imageUrl = _bannerData?.ImageUrl;
            // An OK response with no body is treated like a failure.
            if (_bannerData is null)
            {
                ResetBanner();
                return;
            }

            // Bound properties are updated on the dispatcher; when no dispatcher is injected,
            // these updates and ResetBanner's clearing do not run.
            _dispatcher?.Invoke(() =>
            {
                ImageUrl = imageUrl;
                Title = _bannerData.Title;
                Subtitle = _bannerData.Subtitle;
                CtaButtonText = _bannerData.Cta;
            });
        }
    }

    private void OnShowDynamicBanner(int launchNumber)
    {    
        UpdateBanner(launchNumber);
    }

    /// <summary>
    /// Does nothing while offline. Exceptions are caught and logged here because an async void
    /// handler has no caller to observe them.
    /// </summary>
    private async void OnOpenLinkCommandExecute()
    {
        try
        {
            if (_internetConnectionMonitor.IsConnected)
            {
                IsDynamicBannerVisible = false;

                // Routing needs a non-empty link and a LinkType. For example, an AnyUrl link opens
                // outside the app, while a relative in-app link is published as a deeplink.
                if (_bannerData is { Link: { Length: > 0 } }
                    && _bannerData.LinkType is { } linkType)
                {
                    switch (linkType)
                    {
                        case LinkType.InAppRelativeUrl:
                            _eventAggregator.GetEvent<OpenDeeplink>().Publish(_bannerData?.Link);
                            break;
                        case LinkType.InAppAbsoluteUrl:
                            _eventAggregator.GetEvent<ShowExtensionsShopWithLink>().Publish(_bannerData?.Link);
                            break;
                        case LinkType.AnyUrl:
                            UrlManager.OpenUrl(_bannerData?.Link);
                            break;
                    }
                }

                // The click is reported even when no link was routed, and the banner is then
                // cleared.
                Analytics.Send(AnalyticsEventsEnum.DynamicBannerClick, (_bannerData?.CampaignId, _bannerData?.Link, _bannerData?.SegmentName));
                ResetBanner();
            }
        }
        catch (Exception e)
        {
            Log.Error(e);
        }
    }

    private void OnLoadSuccessCommandExecute()
    {
        // For example, when ImageUrl is set and the user has not closed the banner, it becomes
        // visible and a show event is sent with the current UI culture name.
        IsDynamicBannerVisible = !ImageUrl.IsNullOrEmpty() && !_isBannerClosed;

        if (IsDynamicBannerVisible)
        {
            var culture = Translator.Instance.GetCurrentCulture().Name;
            Analytics.Send(AnalyticsEventsEnum.DynamicBannerShow, (_bannerData?.CampaignId, _bannerData?.BannerName, _bannerData?.SegmentName, culture));
        }
    }

    private void OnLoadFailedCommandExecute()
    {
        ResetBanner();
        Log.Error("Load media content for banner failed");
    }

    private void OnCloseBannerCommandExecute() => CloseBanner();

    private void CloseBanner()
    {
        _isBannerClosed = true;
        // The close event is sent before the reset clears _bannerData, so the campaign id is still
        // available.
        Analytics.Send(AnalyticsEventsEnum.DynamicBannerClose, _bannerData?.CampaignId);
        ResetBanner();
    }

    /// <summary>
    /// Clears every bound field and the cached payload in a single dispatcher call, so that
    /// bindings never see partly cleared content.
    /// </summary>
    private void ResetBanner()
    {
        _dispatcher?.Invoke(() =>
        {
            IsDynamicBannerVisible = false;
            ImageUrl = null;
            Title = null;
            Subtitle = null;
            CtaButtonText = null;
            _bannerData = null;
            _isBannerClosed = false;
        });
    }
}
