using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.Navigation;
using static Common.Infrastructure.Logics.EventContainer;
using Common.MVVM;
using Common.Web.Licensing;
using Prism.Events;
using Unity;

namespace Luminar.DAM.TopMenu.ViewModels
{
    /// <summary>
    /// Base of the top menu's view models: the program's event aggregator and licence checker, and
    /// a refresh of the menu commands whenever the editor moves to another module.
    /// </summary>
    public abstract class MenuViewModelBase : ObservableItem
    {
        protected MenuViewModelBase()
        {
            EventAggregator = EventInstance.EventAggregator;
            LicenseChecker = IOContainer.Instance.Resolve<ILicenseChecker>();

            EventAggregator.GetEvent<NavigationToModuleEvent>().Subscribe(OnNavigationToModule, ThreadOption.UIThread, false);
        }

        protected IEventAggregator EventAggregator { get; }

        protected ILicenseChecker LicenseChecker { get; }

        /// <summary>
        /// Every item asks again whether it can run; the view calls this when a menu opens, since
        /// the shared commands (the gallery's selection, the catalogue's history) report no change.
        /// </summary>
        public virtual void RefreshCommands()
        {
            RaiseCommandsCanExecute();
        }

        /// <summary>
        /// Tells the menu's commands to ask again whether they can run.
        /// </summary>
        protected virtual void RaiseCommandsCanExecute()
        {
        }

        private void OnNavigationToModule(NavigationToViewEnum module)
        {
            RaiseCommandsCanExecute();
        }
    }
}
