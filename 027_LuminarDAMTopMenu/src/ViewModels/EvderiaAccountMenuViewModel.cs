/*
 * Backs the account section of the top menu by tracking the signed-in user's name and login state
 * and exposing commands for its items. Sign-out is handed to the shared file command manager taken
 * from the mediator container. The other four commands open account pages from the injected URL
 * set. Each command sends its own analytics event after acting. The license checker's user-change
 * event sets both name and state, while the logout event only clears the state.
 */
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.Abstract;
using Common.Infrastructure.Mediators.CommandManagers;
using Common.Web.Helpers;
using Luminar.DAM.About;
using Prism.Commands;
using Prism.Events;
using Unity;

namespace Luminar.DAM.TopMenu.ViewModels
{
    public class EvderiaAccountMenuViewModel : MenuViewModelBase
    {
        #region Fields

        /// <summary>
        /// Shared sign-out command whose CanExecute also decides whether this menu's sign-out item
        /// is enabled.
        /// </summary>
        private FilesCommandManager _commonFileCommands;

        private string _userName;
        private bool _isUserLoggedIn;

        private DelegateCommand _userNameCommand;
        private DelegateCommand _signOutCommand;
        private DelegateCommand _mySoftwareCommand;
        private DelegateCommand _mySettingsCommand;
        private DelegateCommand _contactEvderiaCommand;

        #endregion

        public string UserName
        {
            get => _userName;
            set => SetProperty(ref _userName, value);
        }

        public bool IsUserLoggedIn
        {
            get => _isUserLoggedIn;
            set => SetProperty(ref _isUserLoggedIn, value);
        }

        /// <summary>
        /// Commands are created on first access and cached, so every binding receives the same
        /// instance.
        /// </summary>
        public DelegateCommand UserNameCommand =>
            _userNameCommand ?? (_userNameCommand = new DelegateCommand(UserNameExecute));

        public DelegateCommand SignOutCommand =>
            _signOutCommand ?? (_signOutCommand = new DelegateCommand(SignOutExecute, SignOutCanExecute));

        public DelegateCommand MySoftwareCommand =>
            _mySoftwareCommand ?? (_mySoftwareCommand = new DelegateCommand(MySoftwareExecute));

        public DelegateCommand MySettingsCommand =>
            _mySettingsCommand ?? (_mySettingsCommand = new DelegateCommand(MySettingsExecute));

        public DelegateCommand ContactEvderiaCommand =>
            _contactEvderiaCommand ?? (_contactEvderiaCommand = new DelegateCommand(ContactEvderiaExecute));

        /// <summary>
        /// Unity fills this by property injection after the constructor has run, so it is read only
        /// when a command executes, never during construction.
        /// </summary>
        [Dependency]
        public IOnlineUrls OnlineUrls { get; init; }

        #region Construct

        public EvderiaAccountMenuViewModel()
        {
            _commonFileCommands = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().FilesCommands;

            // The handler runs on the UI thread, and false means Prism holds this subscriber by a
            // weak reference.
            EventAggregator.GetEvent<EvderiaAccountLogout>().Subscribe(OnLogout, ThreadOption.UIThread, false);
            // This plain .NET event holds a strong reference to this instance, unlike the weak
            // subscription above.
            LicenseChecker.UserChanged += OnUserNameChanged;
        }

        #endregion

        /// <summary>
        /// Only sign-out has a CanExecute predicate, so it is the only command to refresh here; the
        /// others are always enabled.
        /// </summary>
        protected override void RaiseCommandsCanExecute()
        {
            SignOutCommand.RaiseCanExecuteChanged();
        }

        #region SignOut

        private void SignOutExecute()
        {
            // Sign-out runs before the analytics call, so if Execute throws, no event is recorded.
            _commonFileCommands.AccountSignOut.Execute();
            Analytics.Send(AnalyticsEventsEnum.TopMenu_AccountLogout);
        }

        private bool SignOutCanExecute() => _commonFileCommands.AccountSignOut.CanExecute();

        #endregion

        private void UserNameExecute()
        {
            UrlManager.OpenUrl(OnlineUrls.MenuAccountQuickAccess);
            Analytics.Send(AnalyticsEventsEnum.TopMenu_AccountQuickAccess);
        }

        private void MySoftwareExecute()
        {
            UrlManager.OpenUrl(OnlineUrls.MenuAccountMySoftware);
            Analytics.Send(AnalyticsEventsEnum.TopMenu_AccountMySoftware);
        }

        private void MySettingsExecute()
        {
            UrlManager.OpenUrl(OnlineUrls.MenuAccountMySettings);
            Analytics.Send(AnalyticsEventsEnum.TopMenu_AccountMySettings);
        }

        private void ContactEvderiaExecute()
        {
            UrlManager.OpenUrl(OnlineUrls.MenuAccountContactEvderia);
            Analytics.Send(AnalyticsEventsEnum.TopMenu_AccountContactEvderia);
        }

        /// <summary>
        /// A null or empty name means logged out: "" sets UserName to "" and IsUserLoggedIn to
        /// false, while "user1" sets it to true.
        /// </summary>
        private void OnUserNameChanged(string userName)
        {
            UserName = userName;
            IsUserLoggedIn = !string.IsNullOrEmpty(UserName);
        }

        /// <summary>
        /// Only the login flag is cleared; UserName keeps its last value until the license checker
        /// reports a change.
        /// </summary>
        private void OnLogout()
        {
            IsUserLoggedIn = false;
        }
    }
}
