/*
 * Handles signing in, signing out and activation: it logs in from JSON user data, from an
 * activation code, or from a token delivered by an external HTTP login, using the license checker,
 * and then picks which account view to show. The constructor binds the shared sign-out command to
 * SignOut and GetCanSignOut. It also registers an HTTP login command whose handler is
 * LoginByToken. WaitForExternalLogin awaits that dispatcher, and a successful Login stops it
 * listening. InitUserData stores JSON that LoginWithInitialUserData replays later and a successful
 * SignOut clears.
 */
using System;
using System.Threading.Tasks;
using Luminar.DAM.Core.Interfaces.Managers;
using Common.Core.Interfaces;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.DataModels.Dialogs;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Enums.Dialogs;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.Abstract;
using Common.Infrastructure.Mediators.CommandManagers;
using Common.Localizer.Helpers;
using Common.Settings;
using Common.Web.Commands;
using Common.Web.Dispatchers;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Prism.Events;

namespace Luminar.DAM.Core.Managers
{
    public class AccountManager : IAccountManager
    {
        private readonly HttpCommandDispatcher _cmdDispatcher;
        private readonly ISpecialWebHelper _specialWebHelper;
        private readonly INavigationModel _navigationModel;
        private readonly IDialogCreator _dialogCreator;
        private readonly IEventAggregator _eventAggregator;
        private readonly ILicenseChecker _licenseChecker;
        private readonly FilesCommandManager _fileCommands;
        private readonly EvderiaAPIHelper _evderiaAPIHelper;
        private readonly ICloudDownloadManager _cloudDownloadManager;
        private readonly IAccountNavigationModel _accountNavigationModel;
        /// <summary>
        /// Set only by LoginByToken when showLicenses is true, and read back through GetSocToken.
        /// </summary>
        private string _token;
        /// <summary>
        /// Null until InitUserData runs, and reset to empty after a successful sign-out, so
        /// LoginWithInitialUserData passes one of these to Login when no JSON is stored.
        /// </summary>
        private string _initUserData;

        /// <summary>
        /// The confirmation texts for the dialog SignOut shows through the cloud download manager
        /// are translated once, when the instance is built.
        /// </summary>
        private readonly string
            _stopImportTitle = TranslatorExtension.Translate("Are you sure you want to sign out of Luminar Neo?");

        private readonly string _stopImportInfoMessage =
            TranslatorExtension.Translate("Some photos haven’t finished importing. If you sign out now, any photos that haven’t been imported will not be saved.");

        private readonly string _stopImportActionText =
            TranslatorExtension.Translate("Sign Out");

        /// <summary>
        /// Only navigationModel, dialogCreator and eventAggregator are null-checked; the other
        /// dependencies are stored as given.
        /// </summary>
        public AccountManager(INavigationModel navigationModel, IDialogCreator dialogCreator,
            IEventAggregator eventAggregator, ISpecialWebHelper specialWebHelper,
            ILicenseChecker licenseChecker, EvderiaAPIHelper evderiaAPIHelper,
            ICloudDownloadManager cloudDownloadManager, IAccountNavigationModel accountNavigationModel)
        {
            _specialWebHelper = specialWebHelper;
            _licenseChecker = licenseChecker;
            _navigationModel = navigationModel.OrThrowIfNull(nameof(navigationModel));
            _dialogCreator = dialogCreator.OrThrowIfNull(nameof(dialogCreator));
            _eventAggregator = eventAggregator.OrThrowIfNull(nameof(eventAggregator));
            _evderiaAPIHelper = evderiaAPIHelper;
            _cloudDownloadManager = cloudDownloadManager;
            _accountNavigationModel = accountNavigationModel;

            // The files commands come from the global mediator container, so the handlers assigned
            // below decide what the app-wide sign-out command does.
            _fileCommands = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().FilesCommands;
            // Sign Out of the account menu and the account settings runs here.
            _fileCommands.AccountSignOut.ActionExecute = () => SignOut().DontAwait();
            // Sign-out is enabled only while the network is available.
            _fileCommands.AccountSignOut.FunctionCanExecute = GetCanSignOut;

            // The dispatcher holds one command: an incoming HTTP login calls LoginByToken, and
            // WaitForExternalLogin awaits the dispatcher.
            _cmdDispatcher = new HttpCommandDispatcher();
            _cmdDispatcher.AddCommand(new HttpLoginCommand(LoginByToken));
        }

        public bool LoginWithInitialUserData()
        {
            return Login(_initUserData);
        }

        /// <summary>
        /// When offline it shows a message and returns false without attempting a login. When
        /// online it returns the license checker's result and navigates on success. Unlike Login,
        /// it neither stops the dispatcher nor checks for a password reset.
        /// </summary>
        public async Task<bool> LoginCNAsync(string email, string activationCode)
        {
            var loginResult = false;
            if (_specialWebHelper.IsInternetAvailable())
            {
                loginResult = await _licenseChecker.TryLoginCNAsync(email, activationCode);
                if (loginResult)
                    NavigateToActivatedView();
            }
            else
            {
                var messageText = TranslatorExtension.Translate(
                    "We can’t verify your activation code, please connect your device to the Internet.");
                _dialogCreator.CustomMessageBox.ShowDialog(new MessageBoxInfo(string.Empty, messageText, CustomMessageBoxButton.Ok));
            }

            return loginResult;
        }

        /// <summary>
        /// On success it stops the external-login dispatcher, then shows the password notification
        /// when a reset is needed and otherwise the activated view, and finally raises the
        /// user-name change. On failure it only returns false.
        /// </summary>
        public bool Login(string jsonData)
        {
            var loginResult = _licenseChecker.TryLogin(jsonData);
            if (loginResult)
            {
                _cmdDispatcher.StopListening();

                if (_licenseChecker.PasswordResetNeeded)
                    NavigateToPasswordNotificationView();
                else
                    NavigateToActivatedView();

                _licenseChecker.RaiseUserNameChanged();
            }

            return loginResult;
        }

        public void InitUserData(string json)
        {
            _initUserData = json;
        }

        /// <summary>
        /// A user who is already logged in gets an activation refresh; otherwise the JSON is
        /// treated as a fresh login and the result of that login is ignored.
        /// </summary>
        public async Task UpdateActivation(string userDataJson)
        {
            if (_licenseChecker.IsLoggedIn)
            {
                await _accountNavigationModel.UpdateActivation(userDataJson).FreeContext();
            }
            else
            {
                Login(userDataJson);
            }
        }

        /// <summary>
        /// Sign-out goes ahead only when TryStopCloudImportWithDialog returns true. After a
        /// successful logout it clears the stored JSON so it cannot be replayed, publishes the
        /// logout event, and starts navigating to the initial view without awaiting it.
        /// </summary>
        public async Task SignOut()
        {
            if (_cloudDownloadManager.TryStopCloudImportWithDialog(_stopImportTitle, _stopImportInfoMessage, _stopImportActionText))
            {
                if (await _licenseChecker.TryLogOutAsync().FreeContext())
                {
                    _initUserData = string.Empty;
                    _eventAggregator.GetEvent<EvderiaAccountLogout>().Publish();
                    AccountNavigationManager.Instance.NavigateToAccountViewAsync(NavigationToAccountViewEnum.Initial).DontAwait();
                }
            }
        }

        public bool GetCanSignOut()
        {
            return _specialWebHelper.IsNetworkAvailable();
        }

        /// <summary>
        /// Passing true unlocks navigation and opens the main view, and the first-trial call runs
        /// only while the OnContinueTrialShowed setting is still false; the setting is then set to
        /// true. Passing false only locks navigation.
        /// </summary>
        public void ContinueTrial(bool canUnlockNavigation)
        {
            if (canUnlockNavigation)
            {
                _licenseChecker.UnlockNavigation();
                _navigationModel.SetFirstActivatedView();
                AccountNavigationManager.Instance.NavigateToAccountViewAsync(NavigationToAccountViewEnum.Main);
                if (!CommonSettings.Instance.OnContinueTrialShowed)
                {
                    _licenseChecker.OnFirstTrialAsync();
                    CommonSettings.Instance.OnContinueTrialShowed = true;
                }
            }
            else
            {
                _licenseChecker.LockNavigation();
            }
        }

        public void FinishPasswordChange()
        {
            _licenseChecker.UnlockNavigation();
            NavigateToActivatedView();
        }

        /// <summary>
        /// The app closes only when there is neither a license cache nor a network connection. A
        /// 300 ms delay comes before the analytics event, the message and the close command.
        /// </summary>
        public async Task CloseAppIfOfflineAsync(string message)
        {
            if (!_licenseChecker.IsCacheInit() && !_specialWebHelper.IsNetworkAvailable())
            {
                await Task.Delay(300);
                Analytics.Send(AnalyticsEventsEnum.OfflineStart);
                _dialogCreator.CustomMessageBox.ShowDialog(new MessageBoxInfo(string.Empty, message, CustomMessageBoxButton.Ok));
                _fileCommands.Close.Execute();
            }
        }

        public async Task<bool> WaitForExternalLogin()
        {
            return await _cmdDispatcher.WaitForCommand();
        }

        public void CancelExternalLoginWaiting()
        {
            _cmdDispatcher.StopListening();
        }

        public string GetSocToken()
        {
            return _token;
        }

        /// <summary>
        /// An empty or null token returns false. With showLicenses set, the token is stored and the
        /// licenses view opens, and the method returns true without asking the server. Otherwise
        /// the user JSON is fetched on the thread pool and this thread blocks until GetResultSafe
        /// returns. An empty result gives false; anything else gives the result of Login.
        /// </summary>
        public bool LoginByToken(string token, bool showLicenses)
        {
            if (string.IsNullOrEmpty(token))
                return false;

            if (showLicenses)
            {
                _token = token;
                NavigateToLicensesView();
                return true;
            }

            var userJson = Task.Run(() => _evderiaAPIHelper.GetUserJson(token)).GetResultSafe();
            return !string.IsNullOrEmpty(userJson) && Login(userJson);
        }

        /// <summary>
        /// The order of the checks matters. For example, a freemium user with no cache and an
        /// overdue subscription fails the first test because IsFreemium is true, so that user gets
        /// the overdue view instead of SignIn.
        /// </summary>
        private void NavigateToActivatedView()
        {
            if (!_licenseChecker.IsCacheInit() && !_licenseChecker.IsFreemium)
            {
                AccountNavigationManager.Instance.NavigateToAccountViewAsync(NavigationToAccountViewEnum.SignIn);
            }
            else if (_licenseChecker.IsExistOverdueSubscription)
            {
                _accountNavigationModel.ShowSubscriptionOverdueViewAsync();
            }
            else
            {
                AccountNavigationManager.Instance.NavigateToAccountViewAsync(NavigationToAccountViewEnum.Main);
            }
        }

        private static void NavigateToPasswordNotificationView()
        {
            AccountNavigationManager.Instance.NavigateToAccountViewAsync(NavigationToAccountViewEnum.PasswordNotification);
        }

        private static void NavigateToLicensesView()
        {
            AccountNavigationManager.Instance.NavigateToAccountViewAsync(NavigationToAccountViewEnum.Licenses);
        }
    }
}
