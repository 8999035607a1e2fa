/*
 * Shows the education web page through the tokenized base class. It supplies only its page URL,
 * its web client for token refreshes and matching browser settings. Connectivity handling, token
 * resolution and refresh all come unchanged from the base.
 */
using Common.Web.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces;
using Common.Web.DataModels;

namespace Luminar.UI.ViewModels;

public class EducationViewModel : BaseTokenizedWebViewModel
{
    private readonly IOnlineUrls _onlineUrls;
    private readonly IEducationWebClient _webClient;

    protected override string PageUrl => _onlineUrls.Education;
    protected override IMedusaTokenRefreshClient WebClient => _webClient;

    public EducationViewModel(IInternetConnectionMonitor connectionMonitor, 
        IDispatcher dispatcher,
        ISpecialWebHelper specialWebHelper, 
        IOnlineUrls onlineUrls, 
        IEducationWebClient webClient,
        IWebViewTokenProvider tokenProvider,
        IWebViewTokenRefresher tokenRefresher
    ) : base(connectionMonitor, dispatcher, specialWebHelper, tokenProvider, tokenRefresher)
    {
        _onlineUrls = onlineUrls;
        _webClient = webClient;
    }

    protected override WebBrowserSettingsBase CreateWebSettings() =>
        new EducationWebSettings(_webClient);
}
