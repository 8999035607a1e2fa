using Common.Login.Interfaces;
using Common.Web.DataModels;

namespace Common.Login.DataModels
{
    /// <summary>
    /// The settings of the sign-in, password and licence pages; their script calls back the given client.
    /// </summary>
    public class LoginWebSettings : WebBrowserSettingsBase
    {
        public LoginWebSettings(ILoginWebClient webClient) : base(webClient)
        {
        }
    }
}
