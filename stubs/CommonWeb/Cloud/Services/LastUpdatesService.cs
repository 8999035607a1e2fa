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
    /// When the cloud service last changed each kind of entity.
    /// </summary>
    public class LastUpdatesService : OfflineService
    {
        public Task<LastUpdatesResponse> GetAllLastUpdatesAsync(CancellationToken cancellationToken) => Offline<LastUpdatesResponse>();
    }
}
