// Stand-in for the client of the remote configuration service (Common.Web.Firebase), whose server is
// not to be had here: every flag keeps the default value its caller gives.
using System.Threading.Tasks;

namespace Common.Web.Firebase
{
    public class RemoteConfigService
    {
        public Task<bool> GetBoolAsync(string key, bool defaultValue)
        {
            return Task.FromResult(defaultValue);
        }
    }
}
