/*
 * Paths for the plugin, whose catalogs and backups both use the .luminarneo extension.
 */
namespace Luminar.DAM.Infrastructure.Common;

public class PluginPathsProvider : DAMPathsProvider
{
    public override string DefaultDbExtension => ".luminarneo";

    public PluginPathsProvider(string applicationName)
        : base(applicationName)
    { }
}
