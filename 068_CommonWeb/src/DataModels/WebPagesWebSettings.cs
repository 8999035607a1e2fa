using System.Collections.Generic;
using Common.Web.Interfaces;

namespace Common.Web.DataModels
{
    /// <summary>
    /// The settings of the web pages site's pages; their script calls back the web pages client,
    /// which also tells the page's size.
    /// </summary>
    public class WebPagesWebSettings : WebBrowserSettingsBase
    {
        public WebPagesWebSettings(IWebPagesWebClient webClient) : base(webClient)
        {
            CefJsObjectCallBack = webClient;
        }

        public IWebPagesWebClient CefJsObjectCallBack { get; }

        /// <summary> Addresses whose requests the page reports back. </summary>
        public List<string> UriListToNotifyOnRequest { get; set; } = new List<string>();
    }
}
