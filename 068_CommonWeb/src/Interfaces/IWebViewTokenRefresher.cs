using System;

namespace Common.Web.Interfaces
{
    /// <summary>
    /// Answers a web page's ask for a fresh account token.
    /// </summary>
    public interface IWebViewTokenRefresher
    {
        /// <summary>
        /// From now on, each ask of the client refreshes the token and hands it to onRefreshed, or
        /// calls onFailed when no token can be had. A later call for the same client replaces this one.
        /// </summary>
        void Subscribe(IMedusaTokenRefreshClient client, Action<string> onRefreshed, Action onFailed);
    }
}
