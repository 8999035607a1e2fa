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
    /// The cloud service's resource files.
    /// </summary>
    public class ResourceService : OfflineService
    {
        public Task<string> GetResourceUrlAsync(string resourceId, CancellationToken cancellationToken) => Offline<string>();

        public Task<List<CloudResource>> GetAllResourcesAsync(CancellationToken cancellationToken) => Offline<List<CloudResource>>();

        public Task<List<CloudResource>> GetResourcesDeltaAsync(long lastUpdate, CancellationToken cancellationToken) => Offline<List<CloudResource>>();

        public Task<ResourcePresignResponse> PresignResourceAsync(ResourceRequestWrapper resource, CancellationToken cancellationToken) => Offline<ResourcePresignResponse>();

        public Task UploadToPresignedUrlAsync(string uploadUri, Stream stream, CancellationToken cancellationToken) => Offline();

        public Task DeleteResourceAsync(ResourceDeleteRequestWrapper resource, string cloudId, CancellationToken cancellationToken) => Offline();
    }
}
