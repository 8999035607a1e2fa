using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Infrastructure.Logics.Loggers;
using Common.Web.DataModels;
using Common.Web.Enums;
using Common.Web.Interfaces;

namespace Common.Web.ExtensionsShop
{
    /// <summary>
    /// The account's marketplace assets. The marketplace is not here, so no asset is bought and none
    /// is loaded.
    /// </summary>
    public class AssetsLoader : IAssetsLoader
    {
        public event Action<AssetWebType, AssetWebPage> AssetLoaded;

        public event Action<AssetType> PurchaseAssetLoaded;

        public IEnumerable<MarketplaceAssetInfo> GetPurchasedMarketplaceAssets()
        {
            return Enumerable.Empty<MarketplaceAssetInfo>();
        }

        /// <summary>
        /// A pack is installed only once the marketplace confirms it was bought; the marketplace
        /// is not here, so none is installed.
        /// </summary>
        public Task InstallAssetFromDiskAsync(string assetPath)
        {
            Log.Warning("The asset pack is not installed: the marketplace can't confirm it was bought. " + assetPath);
            return Task.CompletedTask;
        }

        public event Action<string> AssetDownloadFinished;

        public event Action<string> AssetDownloadFailed;

        /// <summary>
        /// Nothing is bought, so nothing downloads.
        /// </summary>
        public bool IsDownloadInProgress => false;

        public void DiscardDownloads()
        {
        }
    }
}
