using System.Threading.Tasks;
using Common.Web.DataModels;

namespace Common.Web.Interfaces
{
    /// <summary>
    /// Asks the marketing server which banner to show for this launch of the program.
    /// </summary>
    public interface IDynamicBannerApiHelper
    {
        Task<DynamicBannerResponse> GetDynamicBannerDataResponceAsync(int launchNumber);
    }
}
