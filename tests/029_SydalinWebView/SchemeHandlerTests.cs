/*
 * Checks the embedded-resource scheme info that SchemeHandler builds: the scheme name, the
 * resource-name prefix, and the assembly that declares EmbeddedResourceSchemeInfo as the place the
 * resources are read from.
 */
using Sydalin.WebView.DataModels;
using Sydalin.WebView.Helpers;
using Xunit;

namespace Tests.SydalinWebView
{
    public class SchemeHandlerTests
    {
        [Fact]
        public void SchemeInfo_ServesTheWebViewPagesOfItsOwnAssembly()
        {
            var info = new SchemeHandler().GetEmbeddedResourceSchemeInfo();

            Assert.Equal("resource", info.SchemeName);
            Assert.Equal("Sydalin.WebView.WebViews.", info.ResourcesPath);
            Assert.Same(typeof(EmbeddedResourceSchemeInfo).Assembly, info.ResourcesAssembly);
        }
    }
}
