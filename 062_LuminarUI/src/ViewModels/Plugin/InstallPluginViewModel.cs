using System.Collections.Generic;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Localizer.Helpers;
using Common.MVVM;

namespace Luminar.UI.ViewModels.Plugin
{
    /// <summary>
    /// The plug-ins' install window: it names the host programs that the plug-in manager finds on
    /// this machine, which the plug-ins go into.
    /// </summary>
    public class InstallPluginViewModel : ObservableItem
    {
        public InstallPluginViewModel(IPluginManager pluginManager)
        {
            Hosts = pluginManager.FindHosts();
        }

        public IReadOnlyList<string> Hosts { get; }

        public string Title => "Install plug-ins".Translate();

        public string Message => Hosts.Count == 0
            ? "No host program to install the plug-ins into was found.".Translate()
            : "The plug-ins go into these host programs:".Translate();
    }
}
