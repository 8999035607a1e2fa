using System;

namespace Common.Web.Interfaces
{
    /// <summary>
    /// The printing lab page's calls back: a fresh account token, or closing the lab.
    /// </summary>
    public interface IOrderPrintsWebClient : IMedusaTokenRefreshClient
    {
        event Action ClosePrintingLabRequested;

        void HandleClosePrintingLab();
    }
}
