using System.Threading.Tasks;
using Common.Enums.Analytics;
using Common.Infrastructure.Logics.Special;
using Common.Web.Interfaces;

namespace Common.Web.Helpers
{
    /// <summary>
    /// Hands analytics events to the analytics client; an event about an image is filed under its
    /// category, with the image's guid.
    /// </summary>
    public class AnalyticsHelper : IAnalyticsHelper
    {
        public Task SendAnalyticsAsync(AnalyticsEventsEnum analyticsEvent, string label)
        {
            return Analytics.SendAsync(analyticsEvent, label);
        }

        public Task SendAnalyticsAsync(AnalyticsEventsEnum analyticsEvent, AnalyticsEventCategory category, string imageGuid)
        {
            return Analytics.SendAsync(analyticsEvent, imageGuid == null ? category.ToString() : $"{category} {imageGuid}");
        }
    }
}
