using Common.Core.Interfaces.Plugins;

namespace Common.Core.PluginSupport
{
    /// <summary>
    /// Hands the edited image back to the host program when the editor runs as its plug-in.
    /// </summary>
    public class PluginSaver : IPluginSaver
    {
    }
}
