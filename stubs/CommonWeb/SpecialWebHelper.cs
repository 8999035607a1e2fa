// Stand-in for the client of the maker's web services (the About window's list of people, whether
// those services answer), whose server can't be reached from this build: the list is empty and the
// services never answer. Whether a network connection is up is the machine's own answer.
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Common.Web.Interfaces;

namespace Common.Web.Helpers
{
    public class SpecialWebHelper : ISpecialWebHelper
    {
        public Task<string> GetEmployeesListAsync()
        {
            return Task.FromResult(string.Empty);
        }

        public bool IsInternetAvailable()
        {
            return false;
        }

        public bool IsNetworkAvailable()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
