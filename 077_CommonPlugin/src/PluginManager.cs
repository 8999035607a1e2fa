namespace Common.Plugin
{
    /// <summary>
    /// Whether the program runs as a plug-in of another host program; one for the program.
    /// </summary>
    public class PluginManager
    {
        public static PluginManager Instance { get; } = new PluginManager();

        /// <summary>
        /// Set when the program was started by a host program to edit one of its images.
        /// </summary>
        public bool IsPluginMode { get; set; }
    }
}
