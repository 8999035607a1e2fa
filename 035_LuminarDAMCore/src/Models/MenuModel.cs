/*
 * Backs the menu command that opens the plugin install window through the shared PluginManager
 * instance, allowed only outside crop mode.
 */
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.Logics;
using Common.Plugin;

namespace Luminar.DAM.Core.Models
{
    public class MenuModel
    {
        private readonly IPluginManager _pluginManager;

        public MenuModel()
        {
            _pluginManager = PluginManager.Instance;
        }

        public void ShowPluginManager()
        {
            _pluginManager.ShowInstallWindow();
        }

        public bool CanShowPluginManager()
        {
            return NavigationManager.Instance.IsNotCropMode();
        }
        
    }
}
