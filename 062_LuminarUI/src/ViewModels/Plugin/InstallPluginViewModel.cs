using Common.Infrastructure.Interfaces.Plugin;
using Common.Localizer.Helpers;
using Common.MVVM;

namespace Luminar.UI.ViewModels.Plugin
{
    /// <summary>
    /// The plug-ins' install window: it names the host programs the plug-ins go into; this build
    /// knows of no installed host program, so it offers none.
    /// </summary>
    public class InstallPluginViewModel : ObservableItem
    {
        public InstallPluginViewModel(IPluginManager pluginManager)
        {
        }

        public string Title => "Install plug-ins".Translate();

        public string Message => "No host program to install the plug-ins into was found.".Translate();
    }
}
