namespace Common.Infrastructure.Interfaces.Plugin
{
    /// <summary>
    /// The program's plug-ins for host programs.
    /// </summary>
    public interface IPluginManager
    {
        /// <summary>
        /// Opens the window that installs the plug-ins into the host programs.
        /// </summary>
        void ShowInstallWindow();
    }
}
