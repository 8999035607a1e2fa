using Common.Infrastructure.Logics.Special;
using Common.Web.Helpers;

namespace Luminar5.UI.Helpers
{
    /// <summary>
    /// Sends the templates' analytics events: a number as the event's value, anything else
    /// (a template's name) as its label.
    /// </summary>
    public class TemplateAnalyticsHelper : ITemplateAnalyticsHelper
    {
        public void SendAnalytics(AnalyticsEventsEnum analyticEvent, object data = null)
        {
            switch (data)
            {
                case null:
                    Analytics.Send(analyticEvent);
                    break;
                case int value:
                    Analytics.Send(analyticEvent, value);
                    break;
                default:
                    Analytics.Send(analyticEvent, data.ToString());
                    break;
            }
        }
    }
}
