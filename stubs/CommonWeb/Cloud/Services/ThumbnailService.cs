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
    /// The cloud service's thumbnails.
    /// </summary>
    public class ThumbnailService : OfflineService
    {
        public Task<byte[]> DownloadThumbnailAsync(CloudThumbnailState thumbnailState, CloudThumbnailSize thumbnailSize, string imageGuid, string stateGuid, CancellationToken cancellationToken) => Offline<byte[]>();
    }
}
