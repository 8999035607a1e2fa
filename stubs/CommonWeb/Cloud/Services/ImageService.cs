// Stand-in for the cloud service client (Common.Web.Cloud), whose server is not to be had here:
// every call fails as it does when the service cannot be reached.
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Common.Web.Cloud.DataModels;

namespace Common.Web.Cloud.Services
{
    /// <summary>
    /// The cloud service's images and their files.
    /// </summary>
    public class ImageService : OfflineService
    {
        public Task<ImagePresignResponse> PresignImageAsync(ImageRequestWrapper image, CancellationToken cancellationToken) => Offline<ImagePresignResponse>();

        public Task UploadToPresignedUrlAsync(string uploadUri, Stream stream, CancellationToken cancellationToken) => Offline();

        public Task<List<CloudImage>> GetAllImagesAsync(CancellationToken cancellationToken) => Offline<List<CloudImage>>();

        public Task<List<CloudImage>> GetImagesDeltaAsync(long lastUpdate, CancellationToken cancellationToken) => Offline<List<CloudImage>>();

        public Task DeleteImageAsync(ImageRequestWrapper image, string cloudId, CancellationToken cancellationToken) => Offline();
    }
}
