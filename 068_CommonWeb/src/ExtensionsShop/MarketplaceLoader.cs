/*
 * Turns the marketplace's JSON answer into a list of arrivals and keeps that list until the next
 * LoadTemplates call replaces it.
 */
using System.Collections.Generic;
using Common.Infrastructure.Logics.Loggers;
using Common.Web.DataModels;
using Common.Web.Interfaces;
using Newtonsoft.Json;

namespace Common.Web.ExtensionsShop
{
    /// <summary>
    /// Keeps the marketplace's new arrivals from its last answer; an answer that can't be read
    /// leaves none.
    /// </summary>
    public class MarketplaceLoader : IMarketplaceLoader
    {
        public IReadOnlyList<MarketplaceArrival> MarketplaceArrivals { get; private set; } = new List<MarketplaceArrival>();

        public void LoadTemplates(string marketplaceArrivalsJson)
        {
            List<MarketplaceArrival> arrivals = null;
            try
            {
                // Null or empty JSON skips parsing and leaves arrivals null.
                if (!string.IsNullOrEmpty(marketplaceArrivalsJson))
                    arrivals = JsonConvert.DeserializeObject<List<MarketplaceArrival>>(marketplaceArrivalsJson);
            }
            catch (JsonException exception)
            {
                Log.Warning("Marketplace arrivals can't be read: " + exception.Message);
            }

            // The literal JSON null, an empty answer and an unreadable one all end here as an
            // empty list, so MarketplaceArrivals is never null.
            MarketplaceArrivals = arrivals ?? new List<MarketplaceArrival>();
        }
    }
}
