namespace Common.Infrastructure.Interfaces.Plugin
{
    /// <summary>
    /// Opens the plug-in dialogs, which the user interface holds.
    /// </summary>
    public interface IPluginDialogCreator
    {
        void ShowInstallWindow();
    }
}
