using System.Collections.Generic;

namespace Common.Web.Interfaces
{
    /// <summary>
    /// What an embedded web page is opened with: its address, the scripts run on it and the hosts
    /// whose links open in the user's own browser.
    /// </summary>
    public interface IWebBrowserSettings
    {
        string BrowserUri { get; set; }

        List<string> JavaScriptList { get; set; }

        List<string> HostsListToOpenInExternalBrowser { get; set; }
    }
}
