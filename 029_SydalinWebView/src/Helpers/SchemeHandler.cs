using Common.WebBrowser.Interfaces;
using Sydalin.WebView.DataModels;
using System.Reflection;

namespace Sydalin.WebView.Helpers {
    public class SchemeHandler : ISchemeHandler {
        public IEmbeddedResourceSchemeInfo GetEmbeddedResourceSchemeInfo() {
            // Assembly.GetExecutingAssembly returns this assembly, so only resources compiled into
            // Sydalin.WebView are served; the trailing dot joins the manifest name prefix.
            return new EmbeddedResourceSchemeInfo("resource", $"Sydalin.WebView.WebViews.", Assembly.GetExecutingAssembly());
        }
    }
}
