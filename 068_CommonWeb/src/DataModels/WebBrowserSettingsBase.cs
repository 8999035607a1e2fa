using System.Collections.Generic;
using Common.Web.Interfaces;

namespace Common.Web.DataModels
{
    /// <summary>
    /// The settings an embedded web page is opened with, and the object its script calls back.
    /// </summary>
    public abstract class WebBrowserSettingsBase : IWebBrowserSettings
    {
        protected WebBrowserSettingsBase()
        {
        }

        protected WebBrowserSettingsBase(object webClient)
        {
            CefJsObjectContainer = new BaseCefJsObjectContainer(webClient);
        }

        public string BrowserUri { get; set; }

        public List<string> JavaScriptList { get; set; } = new List<string>();

        public List<string> HostsListToOpenInExternalBrowser { get; set; } = new List<string>();

        public BaseCefJsObjectContainer CefJsObjectContainer { get; protected set; }

        /// <summary>
        /// The page's size in device-independent units.
        /// </summary>
        public double Width { get; set; }

        public double Height { get; set; }
    }
}
