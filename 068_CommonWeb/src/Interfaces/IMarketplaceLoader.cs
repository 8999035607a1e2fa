using System.Collections.Generic;
using Common.Web.DataModels;

namespace Common.Web.Interfaces
{
    /// <summary>
    /// The marketplace's new arrivals, read from the marketplace's answer.
    /// </summary>
    public interface IMarketplaceLoader
    {
        IReadOnlyList<MarketplaceArrival> MarketplaceArrivals { get; }

        void LoadTemplates(string marketplaceArrivalsJson);
    }
}
