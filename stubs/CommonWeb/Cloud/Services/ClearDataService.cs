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
    /// The removal of the user's data from the cloud service.
    /// </summary>
    public class ClearDataService : OfflineService
    {
        public Task ClearUserDataAsync(CancellationToken cancellationToken) => Offline();
    }
}
