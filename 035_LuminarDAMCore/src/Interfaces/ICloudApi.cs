/*
 * Async client for the cloud store, grouped into albums, images, history states and resources; the
 * last three match the values of CloudSyncType. Images, states and resources each have a full
 * listing and a delta fetch that takes a long lastUpdate marker, and GetLastUpdatesAsync returns
 * the latest markers. Every method accepts an optional cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Web.Cloud.DataModels;
using DBCoreWinWrapper;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Infrastructure.Interfaces;

namespace Luminar.DAM.Core.Interfaces
{
    public interface ICloudApi
    {
        Task AddNewAlbumAsync(string albumName, string albumGuid, CancellationToken cancellationToken = default);

        Task<List<AlbumResponse>> GetAllAlbumsAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Takes the image, a state id and four preview strings (small and large, plain and edited)
        /// and returns a presign response.
        /// </summary>
        Task<ImagePresignResponse> UploadImageAsync(
            IDAMImageModel image,
            string stateId,
            string smallPreview,
            string largePreview,
            string editSmallPreview,
            string editLargePreview,
            CancellationToken cancellationToken = default);

        Task<List<CloudImage>> GetAllImagesAsync(CancellationToken cancellationToken = default);
        Task<List<CloudImage>> GetImagesDeltaAsync(long lastUpdate, CancellationToken cancellationToken = default);
        Task DeleteImageAsync(IDAMImageModel image, CancellationToken cancellationToken = default);

        Task<List<CloudState>> GetAllStatesAsync(CancellationToken cancellationToken = default);
        Task<List<CloudState>> GetStatesDeltaAsync(long lastUpdate, CancellationToken cancellationToken = default);
        /// <summary>
        /// Sends the state together with its list of resource strings and uses the paths provider
        /// to find catalog locations.
        /// </summary>
        Task<StateResponse> SaveStateAsync(IDBImageStateWrapper state,
            List<string> stateResources,
            IDAMCatalogPathsProvider catalogPathsProvider,
            CancellationToken cancellationToken = default);

        Task DeleteStateAsync(IDBImageStateWrapper state, CancellationToken cancellationToken = default);
        /// <summary>
        /// Gets one thumbnail as raw bytes, chosen by thumbnail state, size, image GUID and state
        /// GUID.
        /// </summary>
        Task<byte[]> DownloadThumbnailAsync(CloudThumbnailState thumbnailState, CloudThumbnailSize thumbnailSize, string imageGuid, string stateGuid, CancellationToken cancellationToken = default);

        Task<LastUpdatesResponse> GetLastUpdatesAsync(CancellationToken cancellationToken = default);

        Task ClearUserDataAsync(CancellationToken cancellationToken = default);

        Task<ResourcePresignResponse> UploadResourceAsync(string resource,
            IDAMCatalogPathsProvider catalogPathsProvider,
            CancellationToken cancellationToken = default);

        Task<List<CloudResource>> GetAllResourcesAsync(CancellationToken cancellationToken = default);
        Task<List<CloudResource>> GetResourcesDeltaAsync(long lastUpdate, CancellationToken cancellationToken = default);
        Task DeleteResourceAsync(string resource, CancellationToken cancellationToken = default);
        /// <summary>
        /// Turns a resource id into a URL string.
        /// </summary>
        Task<string> GetResourceUrlAsync(string resourceId, CancellationToken cancellationToken = default);
    }
}
