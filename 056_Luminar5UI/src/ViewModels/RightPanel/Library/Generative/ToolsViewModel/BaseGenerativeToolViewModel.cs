/*
 * Base class for generative tool view models: LaunchGenerativeCommand is built once, on first
 * access, by the subclass's GetLaunchGenerativeCommand, and that same instance is reused.
 */
using Common.MVVM;
using Prism.Commands;

namespace Luminar5.UI.ViewModels.RightPanel.Library.Generative.ToolsViewModel
{
    public abstract class BaseGenerativeToolViewModel : ObservableItem
    {
        private DelegateCommand _launchGenerativeCommand;

        public DelegateCommand LaunchGenerativeCommand => _launchGenerativeCommand ?? (_launchGenerativeCommand = GetLaunchGenerativeCommand());

        protected abstract DelegateCommand GetLaunchGenerativeCommand();
    }
}
