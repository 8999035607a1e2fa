using System.Reflection;

namespace Common.WebBrowser.Interfaces
{
    /// <summary>
    /// A URL scheme whose pages are the embedded resources of an assembly under a name prefix.
    /// </summary>
    public interface IEmbeddedResourceSchemeInfo
    {
        string SchemeName { get; }

        string ResourcesPath { get; }

        Assembly ResourcesAssembly { get; }
    }
}
