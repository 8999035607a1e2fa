/*
 * Ties each page client's RefreshMedusaTokenRequested event to a handler that asks the token
 * provider for a new token and passes the result to the caller's callbacks. The dictionary
 * remembers the handler for each client, so a later Subscribe replaces it instead of adding a
 * second one.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Infrastructure.Common.Extensions;
using Common.Web.Interfaces;

namespace Common.Web.Helpers
{
    /// <summary>
    /// Refreshes the account token through the token provider when a web page asks for one. One
    /// subscription is kept per page client.
    /// </summary>
    public class WebViewTokenRefresher : IWebViewTokenRefresher
    {
        private readonly IWebViewTokenProvider _tokenProvider;
        /// <summary>
        /// Keyed by client; it is also the lock object that serialises Subscribe calls.
        /// </summary>
        private readonly Dictionary<IMedusaTokenRefreshClient, Action> _handlers = new Dictionary<IMedusaTokenRefreshClient, Action>();

        public WebViewTokenRefresher(IWebViewTokenProvider tokenProvider)
        {
            _tokenProvider = tokenProvider;
        }

        public void Subscribe(IMedusaTokenRefreshClient client, Action<string> onRefreshed, Action onFailed)
        {
            lock (_handlers)
            {
                // Detaching the old handler first keeps a client that subscribes again from
                // refreshing twice per request.
                if (_handlers.TryGetValue(client, out var previous))
                    client.RefreshMedusaTokenRequested -= previous;

                // The refresh task is handed to DontAwaitLogError and not awaited, so whoever
                // raises the event does not wait for the token.
                Action handler = () => RefreshAsync(onRefreshed, onFailed).DontAwaitLogError();
                _handlers[client] = handler;
                client.RefreshMedusaTokenRequested += handler;
            }
        }

        private async Task RefreshAsync(Action<string> onRefreshed, Action onFailed)
        {
            var token = await _tokenProvider.RefreshTokenAsync();
            // A null or empty token counts as a failure; a null callback is simply skipped.
            if (string.IsNullOrEmpty(token))
                onFailed?.Invoke();
            else
                onRefreshed?.Invoke(token);
        }
    }
}
