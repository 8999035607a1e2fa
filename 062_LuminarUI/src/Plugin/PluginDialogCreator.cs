/*
 * Shows the plugin install window as a modal dialog after asking the plugin manager to check for
 * plugin updates.
 */
using Common.Infrastructure.Interfaces.Plugin;
using Luminar.UI.Views.Plugin;

namespace Luminar.UI.Plugin
{
    public class PluginDialogCreator : IPluginDialogCreator
    {
        private readonly IPluginManager _pluginManager;

        public PluginDialogCreator(IPluginManager pluginManager)
        {
            _pluginManager = pluginManager;
        }

        public void ShowInstallWindow()
        {
            _pluginManager.CheckPluginsUpdate();            

            // The update check runs outside this block. Any exception from creating or showing the
            // window is discarded.
            try
            {
                new InstallPluginView(_pluginManager).ShowDialog();
            }
            catch
            {
            }
        }
    }
}
