using Common.Infrastructure.Logics.Special;

namespace Luminar5.UI.Helpers
{
    /// <summary>
    /// This interface helps with templates analytics.
    /// </summary>
    public interface ITemplateAnalyticsHelper
    {
        /// <summary>
        /// Sends analytic event.
        /// </summary>
        /// <param name="analyticEvent">Analytic event enum.</param>
        /// <param name="data">Optional data.</param>
        void SendAnalytics(AnalyticsEventsEnum analyticEvent, object data = null);
    }
}
