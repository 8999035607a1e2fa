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
    /// The portfolio service's images.
    /// </summary>
    public class PortfolioImageService : OfflineService
    {
        public Task<PortfolioImagePresignResponseWrapper> PresignImageAsync(PortfolioImageRequestWrapper request, string albumId, CancellationToken cancellationToken) => Offline<PortfolioImagePresignResponseWrapper>();

        public Task UploadToPresignedUrlAsync(string uploadUrl, Stream imageStream, CancellationToken cancellationToken) => Offline();
    }
}
