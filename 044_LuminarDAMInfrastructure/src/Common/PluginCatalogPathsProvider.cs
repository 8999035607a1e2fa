/*
 * Catalog paths whose cache folder is a fixed PluginCache folder in the application data folder,
 * not a folder beside the catalog. As a result, every getter built on GetCacheFolderPath works
 * with no catalog path set.
 */
using System.IO;
using Common.Infrastructure.ApplicationEnvironment;

namespace Luminar.DAM.Infrastructure.Common;

public class PluginCatalogPathsProvider : DAMCatalogPathsProvider
{
    private const string PluginCacheFolderName = "PluginCache";

    public PluginCatalogPathsProvider(IPathsProvider pathsProvider)
        : base(pathsProvider)
    { }

    public override string GetCacheFolderPath()
    {
        return Path.Combine(
            PathsProvider.GetSystemAppDataFolderPath(),
            PathsProvider.GetApplicationDataFolderName(),
            PluginCacheFolderName);
    }
}
