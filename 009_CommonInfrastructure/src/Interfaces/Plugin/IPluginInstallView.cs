namespace Common.Infrastructure.Interfaces.Plugin
{
    /// <summary>
    /// The window that installs the plug-ins into the host programs.
    /// </summary>
    public interface IPluginInstallView
    {
        void ShowDialog();
    }
}
