using Common.Web.Interfaces;

namespace Common.Web.DataModels
{
    /// <summary>
    /// The settings of the referral programme page; its script calls back the page's web client.
    /// </summary>
    public class ReferralWebSettings : WebBrowserSettingsBase
    {
        public ReferralWebSettings(IReferralWebClient webClient) : base(webClient)
        {
        }
    }
}
