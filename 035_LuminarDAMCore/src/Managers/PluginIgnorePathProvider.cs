namespace Luminar.DAM.Core.Managers
{
    /// <summary>
    /// The paths passed over in a plug-in run: locked as in the program's own run.
    /// </summary>
    public class PluginIgnorePathProvider : IgnorePathsProvider
    {
    }
}
