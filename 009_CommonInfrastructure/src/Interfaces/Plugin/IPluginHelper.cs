namespace Common.Infrastructure.Interfaces.Plugin
{
    /// <summary>
    /// Whether the program runs as a plug-in of another host program.
    /// </summary>
    public interface IPluginHelper
    {
        bool IsPluginMode { get; }

        bool IsPhotoshopPlugin();
    }
}
