using System;
using System.Collections.Generic;
using System.Linq;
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
