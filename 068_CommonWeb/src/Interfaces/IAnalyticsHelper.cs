using System.Threading.Tasks;
using Common.Enums.Analytics;
using Common.Infrastructure.Logics.Special;

namespace Common.Web.Interfaces
{
    /// <summary>
    /// Sends the analytics events of the assistant, the top toolbar and the generative tools.
    /// </summary>
    public interface IAnalyticsHelper
    {
        Task SendAnalyticsAsync(AnalyticsEventsEnum analyticsEvent, string label);

        Task SendAnalyticsAsync(AnalyticsEventsEnum analyticsEvent, AnalyticsEventCategory category, string imageGuid);
    }
}
