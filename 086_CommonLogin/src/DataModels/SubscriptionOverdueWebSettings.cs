using Common.Login.Interfaces;
using Common.Web.DataModels;

namespace Common.Login.DataModels
{
    /// <summary>
    /// The settings of the overdue subscription page; their script calls back the given client.
    /// </summary>
    public class SubscriptionOverdueWebSettings : WebBrowserSettingsBase
    {
        public SubscriptionOverdueWebSettings(ISubscriptionOverdueWebClient webClient) : base(webClient)
        {
        }
    }
}
