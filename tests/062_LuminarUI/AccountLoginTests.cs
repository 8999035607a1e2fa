/*
 * Runs a sign-in from the account page with user-data JSON and checks that the shared licence
 * checker stays signed out, raises no user change, and that no account navigation is published.
 * The global IOContainer and the event subscription are set up before the manager and the page are
 * built.
 */
using System.Collections.Generic;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.Abstract;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Common.WebBrowser.Helpers;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Managers;
using Luminar.UI.ViewModels.Account;
using Moq;
using Unity;
using Xunit;
using static Common.Infrastructure.Logics.EventContainer;

namespace Tests.LuminarUI
{
    /// <summary>
    /// The sign-in page hands the user data to the account manager, whose licence server (the
    /// refusing stand-in) turns the sign-in down.
    /// </summary>
    [Collection("IOContainer")]
    public class AccountLoginTests
    {
        [Fact]
        public void SignInFromThePage_IsRefused_AndTheUserStaysSignedOut()
        {
            // FilesCommands is given an object, so asking the mediators for it does not yield
            // null.
            var mediators = new Mock<ICommonCommandMediatorContainer>();
            mediators.Setup(m => m.FilesCommands).Returns(new Mock<FilesCommandManager>().Object);
            // This replaces the process-wide container, which is why the class belongs to the
            // IOContainer collection: xUnit runs the tests of one collection one after another,
            // never in parallel.
            IOContainer.Instance = new UnityContainer().RegisterInstance(mediators.Object);
            var views = new List<NavigationToAccountViewEnum>();
            var navigation = EventInstance.EventAggregator.GetEvent<NavigationToAccountModuleEvent>();
            // With no synchronization context, Prism calls the subscriber on the publishing
            // thread, so any navigation is recorded before the asserts run.
            navigation.SynchronizationContext = null;
            // Passing true keeps a strong reference to the handler, so the subscription cannot be
            // collected partway through the test.
            navigation.Subscribe(views.Add, true);
            var manager = new AccountManager(Mock.Of<INavigationModel>(), Mock.Of<IDialogCreator>(),
                EventInstance.EventAggregator, Mock.Of<ISpecialWebHelper>(), LicenseChecker.Instance,
                new EvderiaAPIHelper(), Mock.Of<ICloudDownloadManager>(), Mock.Of<IAccountNavigationModel>());
            var page = new AccountLoginViewModel(manager, new EvderiaAPIHelper(), Mock.Of<IDialogCreator>(),
                Mock.Of<ICefHelper>(), Mock.Of<IApplicationInfo>(), null,
                Mock.Of<ISpecialWebHelper>(), Mock.Of<IInternetConnectionMonitor>());
            string userName = null;
            // LicenseChecker.Instance is shared across the process, so this handler would see a
            // user set by any sign-in made through it.
            LicenseChecker.Instance.UserChanged += name => userName = name;

            // The user data arrives as JSON with an email and a token, the way the page receives
            // it.
            page.GetUserData("{\"email\":\"user@example.com\",\"token\":\"t\"}");

            Assert.False(LicenseChecker.Instance.IsLoggedIn);
            Assert.Null(LicenseChecker.Instance.GetUserToken());
            Assert.Null(userName);
            Assert.Empty(views);
        }
    }
}
