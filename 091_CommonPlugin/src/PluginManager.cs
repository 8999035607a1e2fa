namespace Common.Plugin
{
    /// <summary>
    /// Whether the program runs as a plug-in of another editor rather than on its own.
    /// </summary>
    public class PluginManager
    {
        public static PluginManager Instance { get; } = new PluginManager();

        public bool IsPluginMode { get; private set; }
    }
}
