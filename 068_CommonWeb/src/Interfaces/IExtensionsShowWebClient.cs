using System;

namespace Common.Web.Interfaces
{
    /// <summary>
    /// The extensions shop page's calls back: it asks which products are installed.
    /// </summary>
    public interface IExtensionsShowWebClient : IMedusaTokenRefreshClient
    {
        event Action InstalledProductsRequested;

        void HandleInstalledProductsRequested();
    }
}
