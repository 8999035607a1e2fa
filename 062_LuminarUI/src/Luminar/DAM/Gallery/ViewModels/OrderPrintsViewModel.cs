/*
 * Configures a tokenized web view for the printing page: the base class takes the page address,
 * web client and browser settings from these overrides, and the URL gets the selected photo ids
 * appended. A close request raised by the web client is queued on the dispatcher to close the
 * order model, and the subscription is dropped before disposal.
 */
using System.Threading.Tasks;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Web.DataModels;
using Common.Web.Interfaces;
using Luminar.DAM.Core.Models.Export;
using Luminar.UI.ViewModels;
using Common.Infrastructure.ApplicationEnvironment;

namespace Luminar.DAM.Gallery.VIewModels
{
    public class OrderPrintsViewModel : BaseTokenizedWebViewModel
    {
        private const string PhotoIdsParam = "photo_ids";

        private readonly IDispatcher _dispatcher;
        private readonly IOnlineUrls _onlineUrls;
        private readonly IOrderPrintsWebClient _webClient;
        private readonly OrderPrintModel _orderPrintModel;

        protected override string PageUrl => _onlineUrls.PrintingModuleURL;
        protected override IMedusaTokenRefreshClient WebClient => _webClient;
        protected override bool SendsTokenHeader => false;

        public OrderPrintsViewModel( IInternetConnectionMonitor connectionMonitor,
            IDispatcher dispatcher,
            ISpecialWebHelper specialWebHelper,
            IWebViewTokenProvider tokenProvider,
            IWebViewTokenRefresher tokenRefresher,
            IOnlineUrls onlineUrls,
            IOrderPrintsWebClient webClient,
            OrderPrintModel orderPrintModel )
            : base( connectionMonitor, dispatcher, specialWebHelper, tokenProvider, tokenRefresher )
        {
            _dispatcher = dispatcher;
            _onlineUrls = onlineUrls;
            _webClient = webClient;
            _orderPrintModel = orderPrintModel;

            // Subscribed for the object's lifetime and removed again in OnBeforeDisposeAsync.
            _webClient.ClosePrintingLabRequested += OnClosePrintingLabRequested;
        }

        protected override string DecorateUrl( string url )
        {
            // For "print" the result is "print?photo_ids=3,7"; for "print?x=1" it is
            // "print?x=1&photo_ids=3,7"; with no ids the parameter value is empty.
            char separator = url.Contains( '?' ) ? '&' : '?';
            return $"{url}{separator}{PhotoIdsParam}={string.Join( ",", _orderPrintModel.ImageIds )}";
        }

        protected override WebBrowserSettingsBase CreateWebSettings()
        {
            return new OrderPrintsWebSettings( _webClient );
        }

        protected override Task OnBeforeDisposeAsync()
        {
            // Unsubscribing stops the client from holding this instance or triggering a close
            // after disposal.
            _webClient.ClosePrintingLabRequested -= OnClosePrintingLabRequested;
            WebViewModel?.DetachConnectionMonitor();
            return Task.CompletedTask;
        }

        private void OnClosePrintingLabRequested()
        {
            // Queued on the dispatcher instead of running inside the client's event; the close
            // task is not awaited but passed to DontAwaitLogError.
            _dispatcher.BeginInvoke( () => _orderPrintModel.CloseOrderPrintsAsync().DontAwaitLogError() );
        }
    }
}
