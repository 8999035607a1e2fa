using System;

namespace Common.Web.Interfaces
{
    /// <summary>
    /// The printing lab page's calls back: a fresh account token, or closing the lab.
    /// </summary>
    public interface IOrderPrintsWebClient : IWebClient
    {
        event Action RefreshMedusaTokenRequested;

        event Action ClosePrintingLabRequested;

        void HandleRefreshMedusaToken();

        void HandleClosePrintingLab();
    }
}
