using Common.Login.Interfaces;
using Common.Web.DataModels;

namespace Common.Login.DataModels
{
    /// <summary>
    /// The settings of the activation page; their script calls back the given client.
    /// </summary>
    public class ActivationWebSettings : WebBrowserSettingsBase
    {
        public ActivationWebSettings(IActivationWebClient webClient) : base(webClient)
        {
        }
    }
}
