/*
 * Sky texture list that creates SkyTextureViewModel items and keeps its XMembership and purchased
 * sections in step with account and asset events. The constructor subscribes to the assets loader
 * and the license checker. Each handler decides which section to refresh. Refreshes go through the
 * WPF application dispatcher with a blocking Invoke, so the update methods run on the UI thread.
 */
using System.Threading.Tasks;
using System.Windows;
using Luminar4.Filters.Models.Textures;
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Infrastructure.Interfaces;
using Common.Web.Enums;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Prism.Events;

namespace Luminar4.Filters.ViewModels.Textures
{
    public class SkyItemsCollectionViewModel : BaseTextureItemsCollectionViewModel
    {
        /// <summary>
        /// Starts true and becomes false after the first UserChanged event. It chooses between the
        /// initial XMembership load and a reload.
        /// </summary>
        private bool _isFirstUserLogin = true;

        public SkyItemsCollectionViewModel(ITexturesModel model, ISkyReplacementTexturesStorage storage, TextureLoader textureLoader,
            IPreviewLoader previewLoader, IAssetsLoader assetsLoader, ILicenseChecker licenseChecker, IEventAggregator eventAggregator, IProcessingStatusReporter processingReporter)
            : base (model, storage, textureLoader, previewLoader, eventAggregator, processingReporter)
        {
            assetsLoader.AssetLoaded += OnAssetLoaded;
            assetsLoader.PurchaseAssetLoaded += OnPurchasedAssetLoaded;

            licenseChecker.UserChanged += OnUserChanged;
        }

        protected override BaseImageTextureViewModel CreateImageTextureViewModel(ITexturesModel model, ResourceInfo resourceInfo,
            IPreviewLoader previewLoader, IEventAggregator eventAggregator, IProcessingStatusReporter processingReporter)
        {
            return new SkyTextureViewModel(model, resourceInfo, previewLoader, processingReporter);
        }

        private void OnUserChanged(string userName)
        {
            if (_isFirstUserLogin)
            {
                // On the first user change, the initial XMembership load runs on a thread-pool
                // task, and the handler does not wait for it.
                Task.Run(InitXMembershipItems);
            }
            else
            {
                // Every later user change reloads the section synchronously on the UI dispatcher.
                ReloadXMembershipItems();
            }

            // Cleared after either branch, so only the first event takes the initial-load path.
            _isFirstUserLogin = false;
        }

        private void OnAssetLoaded(AssetWebType asssetType, AssetWebPage webPage)
        {
            // Only LuminarFilter assets are handled. A Purchases page refreshes the purchased
            // items, a MyPage page refreshes the XMembership items, and any other page does
            // nothing.
            if (asssetType == AssetWebType.LuminarFilter)
            {
                switch (webPage)
                {
                    case AssetWebPage.Purchases:
                        ReloadPurchasedItems();
                        break;
                    case AssetWebPage.MyPage:
                        ReloadXMembershipItems();
                        break;
                }
            }
        }

        private void OnPurchasedAssetLoaded(Common.Web.Enums.AssetType asssetType)
        {
            // A purchased LuminarFilter asset refreshes the XMembership items, not the purchased
            // list.
            if (asssetType == Common.Web.Enums.AssetType.LuminarFilter)
            {
                ReloadXMembershipItems();
            }
        }

        private void ReloadXMembershipItems()
        {
            // Invoke blocks the caller until the update has finished on the UI thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                UpdateXMembershipItems();   
            });
        }

        private void ReloadPurchasedItems()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                UpdatePurchasedItems();  
            });
        }
    }
}
