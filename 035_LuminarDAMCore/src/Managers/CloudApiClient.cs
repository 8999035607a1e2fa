/*
 * Adapts local image, state, album and resource models to a set of cloud services, one service per
 * kind of data. Most methods pass their arguments and cancellation token straight through. The
 * rest build a request first, some through a shared CloudModelMapper, or stamp a deletion time on
 * it. Image and resource uploads take two steps: a presign call returns an upload address, then
 * the local file is streamed to that address. The upload and thumbnail methods catch failures and
 * return null, while the other methods let service exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Luminar.DAM.Core.Helpers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Loggers;
using Common.Infrastructure.Logics.Loggers;
using Common.Web.Cloud.DataModels;
using Common.Web.Cloud.Services;
using DBCoreWinWrapper;
using Luminar.DAM.Infrastructure.Interfaces;

namespace Luminar.DAM.Core.Managers;

public class CloudApiClient : ICloudApi
{
		private readonly AlbumService _albumService;
		private readonly ImageService _imageService;
		private readonly StateService _stateService;
		private readonly ThumbnailService _thumbnailService;
		private readonly LastUpdatesService _lastUpdatesService;
		private readonly ClearDataService _clearDataService;
		private readonly ResourceService _resourceService;
		private readonly CloudModelMapper _modelMapper;
		private readonly IPerformanceLogger _logger;
		
		public CloudApiClient(IApplicationInfo applicationInfo, AlbumService albumService,
			ImageService imageService, StateService stateService, ThumbnailService thumbnailService,
			LastUpdatesService lastUpdatesService, ResourceService resourceService, ClearDataService clearDataService)
		{
			_albumService = albumService;
			_imageService = imageService;
			_stateService = stateService;
			_thumbnailService = thumbnailService;
			_lastUpdatesService = lastUpdatesService;
			_clearDataService = clearDataService;
			_resourceService = resourceService;
			// The mapper is the only consumer of applicationInfo; it is built here rather than
			// injected, so each client holds its own mapper.
			_modelMapper = new CloudModelMapper(applicationInfo);
			// The performance logger also comes from a factory, and only UploadImageAsync writes
			// to it.
			_logger = LoggersFactory.CreatePerformanceLogger();
		}
		
		public async Task AddNewAlbumAsync(string albumName, string albumGuid, CancellationToken cancellationToken = default)
		{
			// DeletedAt is set to null so the album is sent as not deleted, and the caller's GUID
			// travels as ExtId.
			var album = new AlbumRequestWrapper
			{
				Album = new AlbumRequest
				{
					Title = albumName,
					ExtId = albumGuid,
					DeletedAt = null
				}
			};
			await _albumService.AddNewAlbumAsync(album, cancellationToken);
		}
		
		public async Task<List<AlbumResponse>> GetAllAlbumsAsync(CancellationToken cancellationToken = default)
		{
			return await _albumService.GetAllAlbumsAsync(cancellationToken);
		}
		
		public async Task<ImagePresignResponse> UploadImageAsync(IDAMImageModel image, string stateId, string smallPreview, string largePreview, string editSmallPreview, string editLargePreview, CancellationToken cancellationToken = default)
		{
			// Start and end marks bracket the whole upload under one key; the end mark sits in
			// finally, so it is written on success, failure and cancellation alike.
			_logger.WriteLogStart("UploadImageToCloud", false);
			try
			{
				// The presign request carries the image record, its state id and four preview
				// values; the response holds the UploadUri that the file is streamed to.
				var imageRequest = _modelMapper.CreateImageRequest(image.DBImage, stateId, smallPreview, largePreview, editSmallPreview, editLargePreview);
				ImagePresignResponse cloudImage = await _imageService.PresignImageAsync(imageRequest, cancellationToken);

				// The file is opened only after the presign call has been made, and the stream is
				// disposed asynchronously when the method leaves this block.
				await using FileStream fileStream = File.OpenRead(image.GetImagePath());
				await _imageService.UploadToPresignedUrlAsync(cloudImage.UploadUri, fileStream, cancellationToken);
				return cloudImage;
			}
			catch (Exception ex)
			{
				// Every exception ends here, cancellation included, since
				// OperationCanceledException derives from Exception. The error is logged and null
				// is returned in place of the presign response, so callers must read null as not
				// uploaded.
				Log.Error($"Upload failed for {image.GetFileName()}: {ex.Message}. {ex.InnerException}");
				return null;
			}
			finally
			{
				_logger.WriteLogEnd("UploadImageToCloud");
			}
		}

		public async Task<List<CloudImage>> GetAllImagesAsync(CancellationToken cancellationToken = default)
		{
			return await _imageService.GetAllImagesAsync(cancellationToken);
		}

		public async Task<List<CloudImage>> GetImagesDeltaAsync(long lastUpdate, CancellationToken cancellationToken)
		{
			return await _imageService.GetImagesDeltaAsync(lastUpdate, cancellationToken);
		}

		public async Task DeleteImageAsync(IDAMImageModel image, CancellationToken cancellationToken = default)
		{
			// Deletion reuses the normal image mapping with no state or previews and marks the
			// record through DeletedAt, rather than sending a bare id.
			var imageRequest = _modelMapper.CreateImageRequest(image.DBImage, null, null, null, null, null);
			// DeletedAt is whole Unix seconds in UTC; a moment 90 seconds after the epoch would
			// send 90. States and resources are stamped the same way.
			imageRequest.ImageData.DeletedAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			await _imageService.DeleteImageAsync(imageRequest, image.CloudId!, cancellationToken);
		}

		public async Task<StateResponse> SaveStateAsync(IDBImageStateWrapper state, List<string> stateResources,
			IDAMCatalogPathsProvider catalogPathsProvider, CancellationToken cancellationToken = default)
		{
			// The mapper call is awaited before saving because building the state request is
			// itself asynchronous; it receives the resource names and the catalog paths provider.
			var stateRequestWrapper = await _modelMapper.CreateStateRequest(state, stateResources, catalogPathsProvider);
			return await _stateService.SaveStateAsync(stateRequestWrapper, cancellationToken);
		}

		public async Task<List<CloudState>> GetAllStatesAsync(CancellationToken cancellationToken = default)
		{
			return await _stateService.GetAllStatesAsync(cancellationToken);
		}

		public async Task<List<CloudState>> GetStatesDeltaAsync(long lastUpdate,
			CancellationToken cancellationToken = default)
		{
			return await _stateService.GetStatesDeltaAsync(lastUpdate, cancellationToken);
		}

		public async Task DeleteStateAsync(IDBImageStateWrapper state, CancellationToken cancellationToken = default)
		{
			// The delete request carries nothing but DeletedAt, and the state is named by its
			// CloudId in the call instead.
			var stateRequestWrapper = new StateDeleteRequestWrapper();
			stateRequestWrapper.StateData.DeletedAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			await _stateService.DeleteStateAsync(stateRequestWrapper, state.CloudId!, cancellationToken);
		}
		
		public async Task<byte[]> DownloadThumbnailAsync(CloudThumbnailState thumbnailState, CloudThumbnailSize thumbnailSize, string imageGuid, string stateGuid, CancellationToken cancellationToken = default)
		{
			// Starting at null means any path that does not finish the download returns null.
			// Cancellation is dropped without a log entry, and other failures are logged as
			// warnings.
			byte[] thumbnailBytes = null;
			try
			{
				thumbnailBytes = await _thumbnailService.DownloadThumbnailAsync(thumbnailState, thumbnailSize, imageGuid, stateGuid, cancellationToken);
			}
			catch (OperationCanceledException)
			{
			}
			catch (Exception ex)
			{
				Log.Warning($"Failed to download thumbnail for image {imageGuid} with state {stateGuid}: {ex.Message}");
			}

			return thumbnailBytes;
		}
		
		public async Task<LastUpdatesResponse> GetLastUpdatesAsync(CancellationToken cancellationToken = default)
		{
			return await _lastUpdatesService.GetAllLastUpdatesAsync(cancellationToken);
		}
		
		public async Task ClearUserDataAsync(CancellationToken cancellationToken = default)
		{
			await _clearDataService.ClearUserDataAsync(cancellationToken);
		}
		
		// Resources

		public async Task<string> GetResourceUrlAsync(string resourceId, CancellationToken cancellationToken = default)
		{
			return await _resourceService.GetResourceUrlAsync(resourceId, cancellationToken);
		}

		public async Task<List<CloudResource>> GetAllResourcesAsync(CancellationToken cancellationToken = default)
		{
			return await _resourceService.GetAllResourcesAsync(cancellationToken);
		}

		public async Task<List<CloudResource>> GetResourcesDeltaAsync(long lastUpdate,
			CancellationToken cancellationToken = default)
		{
			return await _resourceService.GetResourcesDeltaAsync(lastUpdate, cancellationToken);
		}

		/// <summary>
		/// Returns null when the cached file does not exist, the presign call fails or the upload
		/// fails, so a resource that did not reach the cloud is never reported as uploaded.
		/// </summary>
		public async Task<ResourcePresignResponse> UploadResourceAsync(string resource, IDAMCatalogPathsProvider catalogPathsProvider,
			CancellationToken cancellationToken = default)
		{
			ResourcePresignResponse cloudResource = null;
			try
			{
				// The resource name is resolved inside the local cache resources folder; when no
				// file exists there, nothing is sent and null comes back.
				var resourcePath = Path.Combine(catalogPathsProvider.GetCacheResourcesFolderPath(), resource);
				if (File.Exists(resourcePath))
				{
					var resourceWrapper = _modelMapper.CreateResourceRequest(resource);
					cloudResource = await _resourceService.PresignResourceAsync(resourceWrapper, cancellationToken);

					await using FileStream fileStream = File.OpenRead(resourcePath);
					await _resourceService.UploadToPresignedUrlAsync(cloudResource.UploadUri!, fileStream, cancellationToken);
				}
			}
			catch (Exception ex)
			{
				Log.Error($"Upload failed for resource {resource}: {ex.Message}");
				// Presigning happens before the file is opened, so cloudResource may already be
				// set when opening or uploading throws; resetting it here discards that response.
				cloudResource = null;
			}

			return cloudResource;
		}

		public async Task DeleteResourceAsync(string resourceCloudId, CancellationToken cancellationToken = default)
		{
			// As in DeleteStateAsync, only DeletedAt is filled in and the target is named by its
			// cloud id.
			var resourceWrapper = new ResourceDeleteRequestWrapper();
			resourceWrapper.ResourceData.DeletedAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			await _resourceService.DeleteResourceAsync(resourceWrapper, resourceCloudId, cancellationToken);
		}
}
