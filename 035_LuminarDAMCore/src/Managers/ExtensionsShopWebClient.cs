using System;
using Common.Web.Interfaces;

namespace Luminar.DAM.Core.Managers;

/// <summary>
/// The extensions shop page's calls back; its ask for the installed products is passed on to
/// subscribers.
/// </summary>
public class ExtensionsShopWebClient : BaseWebClient, IExtensionsShowWebClient
{
    public event Action InstalledProductsRequested;
    public event Action RefreshMedusaTokenRequested;

    public void HandleRefreshMedusaToken()
    {
        RefreshMedusaTokenRequested?.Invoke();
    }

    public void HandleInstalledProductsRequested()
    {
        InstalledProductsRequested?.Invoke();
    }
}
