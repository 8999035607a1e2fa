// Stand-in for the cloud service client (Common.Web.Cloud), whose server is not to be had here:
// every call fails as it does when the service cannot be reached.
using System.Net.Http;
using System.Threading.Tasks;

namespace Common.Web.Cloud.Services
{
    /// <summary>
    /// The answer of a service that cannot be reached.
    /// </summary>
    public abstract class OfflineService
    {
        protected static Task<T> Offline<T>()
        {
            return Task.FromException<T>(new HttpRequestException("The cloud service cannot be reached."));
        }

        protected static Task Offline()
        {
            return Offline<bool>();
        }
    }
}
