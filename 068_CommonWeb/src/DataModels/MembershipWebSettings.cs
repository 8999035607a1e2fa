using Common.Web.Interfaces;

namespace Common.Web.DataModels
{
    /// <summary>
    /// The settings of the membership page; its script calls back the page's web client.
    /// </summary>
    public class MembershipWebSettings : WebBrowserSettingsBase
    {
        public MembershipWebSettings(IMembershipWebClient webClient) : base(webClient)
        {
        }
    }
}
