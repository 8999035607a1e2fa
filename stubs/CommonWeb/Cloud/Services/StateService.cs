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
    /// The cloud service's edit states.
    /// </summary>
    public class StateService : OfflineService
    {
        public Task<StateResponse> SaveStateAsync(StateRequestWrapper state, CancellationToken cancellationToken) => Offline<StateResponse>();

        public Task<List<CloudState>> GetAllStatesAsync(CancellationToken cancellationToken) => Offline<List<CloudState>>();

        public Task<List<CloudState>> GetStatesDeltaAsync(long lastUpdate, CancellationToken cancellationToken) => Offline<List<CloudState>>();

        public Task DeleteStateAsync(StateDeleteRequestWrapper state, string cloudId, CancellationToken cancellationToken) => Offline();
    }
}
