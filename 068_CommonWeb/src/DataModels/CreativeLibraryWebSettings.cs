using Common.Web.Interfaces;

namespace Common.Web.DataModels
{
    /// <summary>
    /// The settings of the creative library page; its script calls back the page's web client.
    /// </summary>
    public class CreativeLibraryWebSettings : WebBrowserSettingsBase
    {
        public CreativeLibraryWebSettings(IExtensionsShowWebClient webClient) : base(webClient)
        {
        }
    }
}
