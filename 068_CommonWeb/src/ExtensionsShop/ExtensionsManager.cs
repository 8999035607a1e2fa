/*
 * Answers every question about installed or available extensions, filters and assets with false or
 * an empty collection, and turns requests to open the shop into events published on the shared
 * Prism event aggregator. The Raise methods only invoke the matching C# events for whoever
 * subscribed; they change none of the answers, so a subscriber that reads a property again after
 * an event still gets false.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.WebEvents;
using Common.Web.Interfaces;
using Prism.Events;

namespace Common.Web.ExtensionsShop
{
    /// <summary>
    /// The extensions, paid filters and assets bought and installed. Purchases are known from the
    /// account's shop, which is not here: the store answers unpaid, so nothing is installed or
    /// available. The Raise methods tell the subscribers when an install is reported.
    /// </summary>
    public class ExtensionsManager : IExtensionsManager
    {
        /// <summary>
        /// Supplied by the constructor; both shop methods publish through it, so the shop opens
        /// wherever ShowExtensionsShop and ShowExtensionsShopWithLink are subscribed.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;

        public ExtensionsManager(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// These are plain C# events rather than aggregator events, so a listener must subscribe on
        /// this manager itself; the Raise methods below invoke them synchronously on the caller's
        /// thread.
        /// </summary>
        public event Action HDRMergeInstalled;
        public event Action FocusStackingInstalled;
        public event Action UpscaleInstalled;
        public event Action PanoramaInstalled;
        public event Action BackgroundRemovalInstalled;
        public event Action FiltersInstalled;
        public event Action PaidFiltersAvailabilityChanged;
        public event Action AutoDevelopAvailabilityChanged;
        public event Action AiAssistantAvailabilityChanged;
        public event Action PhotoRestorationAvailabilityChanged;
        public event Action GenEraseAvailabilityChanged;
        public event Action GenSwapAvailabilityChanged;
        public event Action GenExpandAvailabilityChanged;
        public event Action UpdateAssetsLocks;

        /// <summary>
        /// Fixed answers that no Raise call alters, so code gated on these flags takes its
        /// not-installed path here.
        /// </summary>
        public bool IsHDRMergeInstalled => false;
        public bool IsFocusStackingInstalled => false;
        public bool IsUpscaleInstalled => false;
        public bool IsPanoramaInstalled => false;
        public bool IsBackgroundRemovalInstalled => false;
        public bool IsHDRMergeAvailable => false;
        public bool IsFocusStackingAvailable => false;
        public bool IsUpscaleAvailable => false;
        public bool IsPanoramaAvailable => false;
        public bool IsBackgroundRemovalAvailable => false;
        public bool IsGenEraseAvailable => false;
        public bool IsGenSwapAvailable => false;
        public bool IsGenExpandAvailable => false;
        public bool IsPhotoRestorationAvailable => false;
        public bool IsAutoDevelopAvailable => false;
        public bool IsSmartSearchAvailable => false;
        public bool IsWebSpacesAvailable => false;
        public bool IsAIAssistantAvailable => false;
        public bool IsCrossDeviceEditingAvailable => false;
        public bool IsColorMaskingAvailable => false;
        public bool IsAllExtentionAvailable => false;

        /// <summary>
        /// Empty collections created once per manager; every read returns the same empty instance.
        /// </summary>
        public IReadOnlyList<FilterType> FiltersAvailableList { get; } = new List<FilterType>();

        public IReadOnlyDictionary<string, string> AssetsInstalledList { get; } = new Dictionary<string, string>();

        /// <summary>
        /// Returns false for every filter type, which matches the empty FiltersAvailableList.
        /// </summary>
        public bool IsFilterAvailable(FilterType filterType)
        {
            return false;
        }

        /// <summary>
        /// Publishes false as the event's payload; what false selects is decided by the subscriber.
        /// </summary>
        public void GoToShop()
        {
            _eventAggregator.GetEvent<ShowExtensionsShop>().Publish(false);
        }

        /// <summary>
        /// Forwards the collection GUID unchanged, including null or empty, to the subscribers of
        /// ShowExtensionsShopWithLink.
        /// </summary>
        public void GoToMarketplaceShop(string collectionGuid)
        {
            _eventAggregator.GetEvent<ShowExtensionsShopWithLink>().Publish(collectionGuid);
        }

        /// <summary>
        /// Returns an already completed task for any GUID, including null, so awaiting callers
        /// continue at once.
        /// </summary>
        public Task RemoveInstalledAssetAsync(string assetGuid)
        {
            // No asset is installed, so there is none to remove.
            return Task.CompletedTask;
        }

        /// <summary>
        /// The null-conditional call makes a raise with no subscribers do nothing, and an exception
        /// thrown by a handler reaches the caller.
        /// </summary>
        public void RaiseHRDMergeInstalled() => HDRMergeInstalled?.Invoke();

        public void RaiseFocusStackingInstalled() => FocusStackingInstalled?.Invoke();

        public void RaiseUpscaleInstalled() => UpscaleInstalled?.Invoke();

        public void RaiseBackgroundRemovalInstalled() => BackgroundRemovalInstalled?.Invoke();

        public void RaisePanoramaInstalled() => PanoramaInstalled?.Invoke();

        public void RaiseGenEraseAvailabilityChanged() => GenEraseAvailabilityChanged?.Invoke();

        public void RaiseGenSwapAvailabilityChanged() => GenSwapAvailabilityChanged?.Invoke();

        public void RaiseGenExpandAvailabilityChanged() => GenExpandAvailabilityChanged?.Invoke();

        public void RaisePhotoRestorationAvailabilityChanged() => PhotoRestorationAvailabilityChanged?.Invoke();

        /// <summary>
        /// Raises UpdateAssetsLocks; there is no event of its own for templates.
        /// </summary>
        public void RaiseUpdateTemplates() => UpdateAssetsLocks?.Invoke();

        /// <summary>
        /// Nothing is bought, so nothing is installed.
        /// </summary>
        public IReadOnlyList<string> GetInstalledProductsInfo() => Array.Empty<string>();
    }
}
