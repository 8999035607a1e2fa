using System;

namespace Common.Web.Interfaces
{
    /// <summary>
    /// A web page's calls back that can ask for a fresh account token.
    /// </summary>
    public interface IMedusaTokenRefreshClient : IWebClient
    {
        event Action RefreshMedusaTokenRequested;

        void HandleRefreshMedusaToken();
    }
}
