/*
 * Tests AccountManager's sign-in paths, token handling, sign-out and external-login wait, with an
 * IOContainer that holds only a mocked command mediator, plus the shared event aggregator.
 * Account-view navigation is observed by recording every NavigationToAccountModuleEvent payload in
 * _views. Screen changes are read from the NavigationManager singleton. A second manager, built in
 * the sign-out test, answers the shared AccountSignOut command, which the test executes as the
 * account menu would.
 */
using System.Collections.Generic;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.Abstract;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Managers;
using Moq;
using Unity;
using Xunit;
using static Common.Infrastructure.Logics.EventContainer;

namespace Tests.LuminarDAMCore
{
    /// <summary>
    /// Shares the IOContainer collection, because the constructor replaces IOContainer.Instance.
    /// </summary>
    [Collection("IOContainer")]
    public class AccountManagerTests
    {
        /// <summary>
        /// Payloads in publish order, so tests can assert both which views opened and how many.
        /// </summary>
        private readonly List<NavigationToAccountViewEnum> _views = new List<NavigationToAccountViewEnum>();
        private readonly AccountManager _manager;

        public AccountManagerTests()
        {
            var mediators = new Mock<ICommonCommandMediatorContainer>();
            mediators.Setup(m => m.FilesCommands).Returns(new Mock<FilesCommandManager>().Object);
            IOContainer.Instance = new UnityContainer().RegisterInstance(mediators.Object);

            // With the context cleared, the subscription runs on the publisher's thread, so _views
            // is filled before the manager's call returns.
            var navigation = EventInstance.EventAggregator.GetEvent<NavigationToAccountModuleEvent>();
            navigation.SynchronizationContext = null;
            navigation.Subscribe(_views.Add);

            // The licence client is the always-refusing stand-in the program registers.
            _manager = new AccountManager(new Mock<INavigationModel>().Object, new Mock<IDialogCreator>().Object,
                EventInstance.EventAggregator, new Mock<ISpecialWebHelper>().Object, LicenseChecker.Instance,
                new EvderiaAPIHelper(), new Mock<ICloudDownloadManager>().Object, new Mock<IAccountNavigationModel>().Object);
        }

        [Fact]
        public void SignIn_IsRefusedByTheLicenceServer_AndNoAccountViewOpens()
        {
            // The user data is set first, yet signing in with it still fails.
            _manager.InitUserData("{\"email\":\"user@example.com\"}");

            Assert.False(_manager.LoginWithInitialUserData());
            Assert.False(_manager.LoginByToken("token", false));
            // An empty token is refused even when only licences are asked for.
            Assert.False(_manager.LoginByToken(string.Empty, true));
            Assert.Empty(_views);
        }

        [Fact]
        public void TokenForLicences_IsKept_AndOpensTheLicencesView_WithoutSignIn()
        {
            // With the licences flag set, a non-empty token succeeds without a sign-in.
            Assert.True(_manager.LoginByToken("token", true));

            // The accepted token is stored and returned by GetSocToken.
            Assert.Equal("token", _manager.GetSocToken());
            Assert.Equal(new[] { NavigationToAccountViewEnum.Licenses }, _views);
            // The announced screen is the module the navigation model shows (LicensesView).
            Assert.True(NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.ChooseLicense));
        }

        [Fact]
        public void SignOut_FromTheAccountMenu_SignsOutThroughTheManager_AndShowsSignIn()
        {
            // A licence client that has a user to sign out (the stand-in has none).
            var licence = new Mock<ILicenseChecker>();
            licence.Setup(l => l.TryLogOutAsync()).ReturnsAsync(true);
            // TryStopCloudImportWithDialog returns true for any arguments, and the web helper
            // reports the network as available.
            var cloud = Mock.Of<ICloudDownloadManager>(c =>
                c.TryStopCloudImportWithDialog(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<string>()));
            // The instance is discarded. Building it is enough for the shared sign-out command to
            // reach this manager, as the verify below shows.
            _ = new AccountManager(new Mock<INavigationModel>().Object, new Mock<IDialogCreator>().Object,
                EventInstance.EventAggregator, Mock.Of<ISpecialWebHelper>(w => w.IsNetworkAvailable()), licence.Object,
                new EvderiaAPIHelper(), cloud, new Mock<IAccountNavigationModel>().Object);
            var signOut = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().FilesCommands.AccountSignOut;

            // Enabled because this manager's licence client can log out.
            Assert.True(signOut.CanExecute());
            signOut.Execute();

            licence.Verify(l => l.TryLogOutAsync());
            // Sign-out publishes only the Initial account view and ends on the Login module.
            Assert.Equal(new[] { NavigationToAccountViewEnum.Initial }, _views);
            Assert.True(NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.Login));
        }

        [Fact]
        public void WaitingForAnExternalLogin_EndsUnsuccessful_WhenCancelled()
        {
            // The task stays pending until the wait is cancelled.
            var waiting = _manager.WaitForExternalLogin();
            Assert.False(waiting.IsCompleted);

            _manager.CancelExternalLoginWaiting();

            Assert.True(waiting.IsCompleted);
            // Cancelling completes the task with false rather than faulting it, so Result does not
            // throw.
            Assert.False(waiting.Result);
        }
    }
}
