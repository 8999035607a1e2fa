/*
 * An immutable value object holding a scheme name, the manifest-name prefix under which its
 * resources are found, and the assembly that embeds them.
 */
using Common.WebBrowser.Interfaces;
using System.Reflection;

namespace Sydalin.WebView.DataModels {
    public class EmbeddedResourceSchemeInfo : IEmbeddedResourceSchemeInfo {
        public string SchemeName {
            get;
        }

        public string ResourcesPath {
            get;
        }

        public Assembly ResourcesAssembly {
            get;
        }

        /// <summary>
        /// Arguments are stored as given, with no validation.
        /// </summary>
        public EmbeddedResourceSchemeInfo(string schemeName, string resourcesPath, Assembly resourcesAssembly) {
            SchemeName = schemeName;
            ResourcesPath = resourcesPath;
            ResourcesAssembly = resourcesAssembly;
        }
    }
}
