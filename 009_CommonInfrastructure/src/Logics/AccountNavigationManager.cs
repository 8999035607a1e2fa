using System.Threading.Tasks;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Interfaces.Managers;
using Prism.Events;

namespace Common.Infrastructure.Logics
{
    /// <summary>
    /// Process-wide record of the account screen shown, announced through
    /// NavigationToAccountModuleEvent; a screen that has a module of its own is then navigated to.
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

            var module = GetAccountModule(view);
            return module == NavigationToViewEnum.None ? Task.CompletedTask : NavigationManager.Instance.NavigateToModuleAsync(module);
        }

        /// <summary>
        /// The module of each account screen: sign-in (at first and after signing out), the offline
        /// start's activation, the licences and the password change. The main screen is the
        /// program's first activated view, which the navigation model opens.
        /// </summary>
        private static NavigationToViewEnum GetAccountModule(NavigationToAccountViewEnum view)
        {
            return view switch
            {
                NavigationToAccountViewEnum.Initial => NavigationToViewEnum.Login,
                NavigationToAccountViewEnum.SignIn => NavigationToViewEnum.Login,
                NavigationToAccountViewEnum.OfflineMode => NavigationToViewEnum.TrialInfo,
                NavigationToAccountViewEnum.Licenses => NavigationToViewEnum.ChooseLicense,
                NavigationToAccountViewEnum.PasswordNotification => NavigationToViewEnum.PasswordNotification,
                _ => NavigationToViewEnum.None
            };
        }
    }
}
