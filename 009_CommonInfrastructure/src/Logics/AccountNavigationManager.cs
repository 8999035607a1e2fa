using System.Threading.Tasks;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Interfaces.Managers;
using Prism.Events;

namespace Common.Infrastructure.Logics
{
    /// <summary>
    /// Process-wide record of the account screen shown, announced through
    /// NavigationToAccountModuleEvent.
    /// </summary>
    public class AccountNavigationManager : IAccountNavigationManager
    {
        private static AccountNavigationManager _instance;

        private NavigationToAccountViewEnum _currentView;

        public static AccountNavigationManager Instance => _instance ??= new AccountNavigationManager();

        public bool IsAccountMode() => _currentView != NavigationToAccountViewEnum.None;

        public Task NavigateToAccountViewAsync(NavigationToAccountViewEnum view)
        {
            _currentView = view;
            EventContainer.EventInstance.EventAggregator.GetEvent<NavigationToAccountModuleEvent>().Publish(view);
            return Task.CompletedTask;
        }
    }
}
