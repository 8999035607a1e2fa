/*
 * Runs a periodic cloud sync cycle that pulls resources, states and images changed since the last
 * recorded sync into the local cloud database. Each cycle first asks the cloud for its latest
 * change timestamps and compares them with the per-type timestamps stored through the database
 * manager. It then fetches only the types that are behind, as a delta or as a full list. Resources
 * are imported first, then states, whose imported result is handed to the image import. A type's
 * stored timestamp moves forward only when its import is judged complete, and the cloud's reply
 * also sets the next polling interval and feeds storage figures to the size reporter.
 */
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Common.Logics.Attributes;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics.Loggers;
using Common.Native.Helpers;
using Common.Web.Cloud.DataModels;
using Common.Web.Cloud.Interfaces;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using DBCoreWinWrapper;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Managers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Luminar.DAM.Core.Services
{
    [Obfuscation(Exclude = true)]
    public class CloudSyncService : SyncServiceBase
    {
        private const double GbInMb = 1024.0;
        private readonly ICloudApi _cloudApi;
        private readonly MainContainer _mainContainer;
        private readonly ICloudImportManager _importManager;
        private readonly ICloudSizeReporter _cloudSizeReporter;
        private readonly ILicenseChecker _licenseChecker;
        private readonly IExtensionsManager _extensionsManager;

        protected override TimeSpan DefaultUpdateInterval => TimeSpan.FromMinutes(1);
        protected override string ServiceName => "CloudSyncService";

        /// <summary>
        /// Virtual so the database source can be replaced; it returns null when the container or
        /// its cloud part is missing, which makes the cycle stop early.
        /// </summary>
        protected virtual IDBManager? GetDbManager() => _mainContainer?.Cloud?.DBManager;

        public CloudSyncService(
            MainContainer mainContainer,
            ICloudApi cloudApi,
            ICloudImportManager importManager,
            IInternetConnectionMonitor connectionMonitor,
            ICloudSizeReporter cloudSizeReporter,
            IExtensionsManager extensionsManager,
            ILicenseChecker licenseChecker,
            DevicePowerNotificationListener devicePowerNotificationListener) : base(connectionMonitor, devicePowerNotificationListener)
        {
            _cloudApi = cloudApi;
            _mainContainer = mainContainer;
            _importManager = importManager;
            _cloudSizeReporter = cloudSizeReporter;
            _licenseChecker = licenseChecker;
            _extensionsManager = extensionsManager;
        }

        protected override async Task SyncAsync(CancellationToken cancellationToken)
        {
            // The cycle does nothing unless cross-device editing or the ecosystem license is
            // available; either one is enough.
            if (!_extensionsManager.IsCrossDeviceEditingAvailable && !_licenseChecker.GetIsEcosystemAvailable())
            {
                return;
            }

            Log.CloudInfo($"Starting cloud sync cycle...");

            var dbManager = GetDbManager();
            if (dbManager == null)
            {
                Log.Warning("Cloud database is not available.");
                return;
            }

            // Stays null when states are not synced in this cycle, and image import then receives
            // null for them.
            IEnumerable<IDBImageStateWrapper>? states = null;
            var lastCloudUpdates = await _cloudApi.GetLastUpdatesAsync(cancellationToken);
            // The interval is updated before any import, so even a cycle that finds nothing to do
            // picks up the server's polling timeout.
            UpdateSyncInterval(lastCloudUpdates);

            var lastImageTimestamp = await dbManager.GetLastSyncAtAsync(CloudSyncType.Images);
            var lastStateTimestamp = await dbManager.GetLastSyncAtAsync(CloudSyncType.States);
            var lastResourceTimestamp = await dbManager.GetLastSyncAtAsync(CloudSyncType.Resources);

            // Lifted comparisons: if the response or its timestamp is null the result is false, so
            // a true flag guarantees the .Value reads below are non-null. For example, a cloud
            // Image of 500 against a stored 400 gives true, and equal values give false.
            var needSyncImages = lastCloudUpdates?.Image > lastImageTimestamp;
            var needSyncStates = lastCloudUpdates?.State > lastStateTimestamp;
            var needSyncResources = lastCloudUpdates?.Resource > lastResourceTimestamp;

            // Both sizes are divided by 1024 and fall back to 0 when the response or its storage
            // data is missing; for example, 2048 becomes 2.
            var storageMemoryLimit = (lastCloudUpdates?.StorageSize?.MemoryLimit / GbInMb) ?? 0;
            var storageMemoryUsed = (lastCloudUpdates?.StorageSize?.UsedMemory / GbInMb) ?? 0;
            Log.CloudInfo($"Sync status : Need sync resources: {needSyncResources}. Need sync states: {needSyncStates}. Need sync images: {needSyncImages}. Storage size limit: {storageMemoryLimit}. Storage used size: {storageMemoryUsed}");

            if (needSyncResources)
            {
                var resources = await FetchDeltaOrAllAsync(lastResourceTimestamp, _cloudApi.GetAllResourcesAsync, _cloudApi.GetResourcesDeltaAsync, cancellationToken);
                if (resources.HasItems())
                {
                    // The timestamp is stored only when the import reports success, and an empty
                    // fetch also leaves it unchanged, so the same range is requested again next
                    // cycle.
                    var resourcesSyncSuccess = await _importManager.AddOrUpdateCloudResourcesAsync(resources);
                    if (resourcesSyncSuccess)
                    {
                        await dbManager.SetLastSyncAtAsync(CloudSyncType.Resources, lastCloudUpdates.Resource.Value);
                    }
                }
            }

            if (needSyncStates)
            {
                var cloudStates = await FetchDeltaOrAllAsync(lastStateTimestamp, _cloudApi.GetAllStatesAsync, _cloudApi.GetStatesDeltaAsync, cancellationToken);
                if (cloudStates.HasItems())
                {
                    states = await _importManager.AddOrUpdateCloudStatesAsync(cloudStates);
                    // If fewer states come back from the import than were fetched, the old
                    // timestamp is kept, so the next cycle fetches the same delta again.
                    if (cloudStates.Count == states.Count())
                    {
                        await dbManager.SetLastSyncAtAsync(CloudSyncType.States, lastCloudUpdates.State.Value);
                    }
                }
            }

            if (needSyncImages)
            {
                var images = await FetchDeltaOrAllAsync(lastImageTimestamp, _cloudApi.GetAllImagesAsync, _cloudApi.GetImagesDeltaAsync, cancellationToken);
                // Short-circuit: with no images SyncImagesAsync is not called and the timestamp is
                // not advanced.
                if (images.HasItems() && await SyncImagesAsync(images, states))
                {
                    await dbManager.SetLastSyncAtAsync(CloudSyncType.Images, lastCloudUpdates.Image.Value);
                }
            }

            // Reported at the end of every cycle that gets this far, whether or not any type was
            // synced.
            _cloudSizeReporter.RaiseStorageSizeUpdateReceived(storageMemoryLimit, storageMemoryUsed);
            Log.CloudInfo($"Cloud sync cycle completed successfully.");
        }

        /// <summary>
        /// Splits the batch by DeletedAt: images with a deletion time are removed, and the rest are
        /// added together with this cycle's state list, which may be null.
        /// </summary>
        private async Task<bool> SyncImagesAsync(List<CloudImage> images, IEnumerable<IDBImageStateWrapper>? dbStates)
        {
            var deletedImages = images.Where(i => i.DeletedAt.HasValue).ToList();
            var activeImages = images.Except(deletedImages).ToList();

            if (deletedImages.HasItems())
            {
                _importManager.RemoveCloudImages(deletedImages);
            }

            if (activeImages.HasItems())
            {
                await _importManager.AddCloudImagesAsync(activeImages, dbStates);
            }

            Log.CloudInfo($"Processed {images.Count} images from cloud.");
            return images.Count == activeImages.Count + deletedImages.Count;
        }

        /// <summary>
        /// A stored timestamp of 0 means this type has never been synced, so the whole list is
        /// requested; any other value asks only for changes after it.
        /// </summary>
        private static Task<List<T>> FetchDeltaOrAllAsync<T>(long lastTimestamp, Func<CancellationToken, Task<List<T>>> getAll, Func<long, CancellationToken, Task<List<T>>> getDelta, CancellationToken token)
        {
            if (lastTimestamp != 0)
                return getDelta(lastTimestamp, token);
            return getAll(token);
        }

        /// <summary>
        /// A positive SyncTimeout, in seconds, overrides the default one-minute interval: 30 gives
        /// 30 seconds, while null, 0 or a negative value fall back to the default.
        /// </summary>
        private void UpdateSyncInterval(LastUpdatesResponse? lastCloudUpdates)
        {
            var updateInterval = lastCloudUpdates?.SyncTimeout is int t && t > 0
                ? TimeSpan.FromSeconds(t)
                : DefaultUpdateInterval;
            SetUpdateInterval(updateInterval);
        }
    }
}
