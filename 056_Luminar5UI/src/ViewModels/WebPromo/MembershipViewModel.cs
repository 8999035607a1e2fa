using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces;
using Common.Web.DataModels;
using Common.Web.Interfaces;
using Luminar.UI.ViewModels;

namespace Luminar5.UI.ViewModels.WebPromo;

/// <summary>
/// The membership page, shown when the presets panel's membership item is chosen. It uses the base
/// token flow with no overrides beyond its URL, client and settings; the page buys nothing here.
/// </summary>
public class MembershipViewModel : BaseTokenizedWebViewModel
{
    private readonly IOnlineUrls _onlineUrls;
    private readonly IMembershipWebClient _webClient;

    protected override string PageUrl => _onlineUrls.Membership;
    protected override IMedusaTokenRefreshClient WebClient => _webClient;

    public MembershipViewModel(IInternetConnectionMonitor connectionMonitor,
        IDispatcher dispatcher,
        ISpecialWebHelper specialWebHelper,
        IOnlineUrls onlineUrls,
        IMembershipWebClient webClient,
        IWebViewTokenProvider tokenProvider,
        IWebViewTokenRefresher tokenRefresher
    ) : base(connectionMonitor, dispatcher, specialWebHelper, tokenProvider, tokenRefresher)
    {
        _onlineUrls = onlineUrls;
        _webClient = webClient;
    }

    protected override WebBrowserSettingsBase CreateWebSettings() =>
        new MembershipWebSettings(_webClient);
}
