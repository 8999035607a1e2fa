using Common.Web.Interfaces;

namespace Common.Web.DataModels
{
    /// <summary>
    /// The settings of the education page; its script calls back the page's web client.
    /// </summary>
    public class EducationWebSettings : WebBrowserSettingsBase
    {
        public EducationWebSettings(IEducationWebClient webClient) : base(webClient)
        {
        }
    }
}
