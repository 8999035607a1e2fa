using Common.Infrastructure.Logics.Special;

namespace Common.Infrastructure.Interfaces
{
    /// <summary>
    /// Sends an analytics event on behalf of a filter or effect, with optional data about it.
    /// </summary>
    public interface IAnalyticsSender
    {
        void SendAnalyticsEvent(AnalyticsEventsEnum analyticsEvent, object additionalData = null);
    }
}
