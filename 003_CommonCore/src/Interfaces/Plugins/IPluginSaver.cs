namespace Common.Core.Interfaces.Plugins
{
    /// <summary>
    /// Hands the edited image back to the host program when the editor runs as its plug-in.
    /// </summary>
    public interface IPluginSaver
    {
    }
}
