using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Web.DataModels;
using Common.Web.Enums;

namespace Common.Web.Interfaces
{
    /// <summary>
    /// Loads the assets of the account (filters, skies, overlays, templates) from the marketplace
    /// and tells when a kind of asset has been loaded.
    /// </summary>
    public interface IAssetsLoader
    {
        event Action<AssetWebType, AssetWebPage> AssetLoaded;

        event Action<AssetType> PurchaseAssetLoaded;

        IEnumerable<MarketplaceAssetInfo> GetPurchasedMarketplaceAssets();

        /// <summary>
        /// Installs a bought asset pack that the user opened from disk.
        /// </summary>
        Task InstallAssetFromDiskAsync(string assetPath);

        /// <summary>
        /// Raised with the id of an asset whose download finished, or failed.
        /// </summary>
        event Action<string> AssetDownloadFinished;

        event Action<string> AssetDownloadFailed;

        bool IsDownloadInProgress { get; }

        /// <summary>
        /// Drops the downloads still running.
        /// </summary>
        void DiscardDownloads();
    }
}
