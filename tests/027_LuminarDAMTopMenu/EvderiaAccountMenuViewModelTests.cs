/*
 * Tests the account menu view model, resolved from a fresh Unity container that holds a mocked
 * licence checker, a mocked command mediator and mocked online URLs. The sign-out command forwards
 * both Execute and CanExecute to the shared FilesCommands.AccountSignOut delegates. Navigation
 * events re-raise its CanExecuteChanged. UserChanged events from the licence checker and the
 * logout event set the user name and the signed-in flag.
 */
using System;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Interfaces;
using static Common.Infrastructure.Logics.EventContainer;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.Abstract;
using Common.Web.Licensing;
using Luminar.DAM.TopMenu.ViewModels;
using Moq;
using Unity;
using Xunit;

namespace Tests.LuminarDAMTopMenu
{
    /// <summary>
    /// Shares the IOContainer collection, so xUnit never runs these tests in parallel with others
    /// that replace IOContainer.Instance.
    /// </summary>
    [Collection("IOContainer")]
    public class EvderiaAccountMenuViewModelTests
    {
        /// <summary>
        /// Kept as a Mock so tests can raise UserChanged on it.
        /// </summary>
        private readonly Mock<ILicenseChecker> _licenseChecker = new Mock<ILicenseChecker>();
        /// <summary>
        /// The mediator mock returns this same instance, so the delegates a test assigns are the
        /// ones the view model calls.
        /// </summary>
        private readonly FilesCommandManager _filesCommands = new Mock<FilesCommandManager>().Object;
        private readonly EvderiaAccountMenuViewModel _viewModel;

        public EvderiaAccountMenuViewModelTests()
        {
            var mediators = new Mock<ICommonCommandMediatorContainer>();
            mediators.Setup(m => m.FilesCommands).Returns(_filesCommands);

            // xUnit builds a new instance of this class per test, so each test gets its own
            // container and registrations.
            IOContainer.Instance = new UnityContainer()
                .RegisterInstance(_licenseChecker.Object)
                .RegisterInstance(mediators.Object)
                .RegisterInstance(new Mock<IOnlineUrls>().Object);

            // No UI thread here: the menu takes these events on the publisher's thread.
            EventInstance.EventAggregator.GetEvent<EvderiaAccountLogout>().SynchronizationContext = null;
            EventInstance.EventAggregator.GetEvent<NavigationToModuleEvent>().SynchronizationContext = null;

            // Resolved last, so its constructor gets the registered instances and the events
            // already have their contexts cleared.
            _viewModel = IOContainer.Instance.Resolve<EvderiaAccountMenuViewModel>();
        }

        [Fact]
        public void SignOutCommand_RunsTheSharedSignOut_AndIsEnabledExactlyWhenItIs()
        {
            var signedOut = 0;
            var canSignOut = false;
            _filesCommands.AccountSignOut.ActionExecute = () => signedOut++;
            _filesCommands.AccountSignOut.FunctionCanExecute = () => canSignOut;

            // With canSignOut false, Execute does nothing, as the zero count below shows.
            Assert.False(_viewModel.SignOutCommand.CanExecute());
            _viewModel.SignOutCommand.Execute();
            Assert.Equal(0, signedOut);

            canSignOut = true;
            Assert.True(_viewModel.SignOutCommand.CanExecute());
            // Once the delegate allows it, one Execute runs the shared action exactly once.
            _viewModel.SignOutCommand.Execute();
            Assert.Equal(1, signedOut);
        }

        [Fact]
        public void MovingToAnotherModule_RefreshesTheSignOutCommand()
        {
            var refreshed = 0;
            // Counts refreshes raised after the view model was built.
            _viewModel.SignOutCommand.CanExecuteChanged += (sender, args) => refreshed++;

            // One navigation publish raises CanExecuteChanged exactly once.
            EventInstance.EventAggregator.GetEvent<NavigationToModuleEvent>().Publish(NavigationToViewEnum.Crop);

            Assert.Equal(1, refreshed);
        }

        [Fact]
        public void UserChanges_SetTheName_AndLogoutClearsOnlyTheSignedInFlag()
        {
            // A non-empty name sets both the name and the signed-in flag.
            _licenseChecker.Raise(l => l.UserChanged += null, "Anna");
            Assert.Equal("Anna", _viewModel.UserName);
            Assert.True(_viewModel.IsUserLoggedIn);

            // Logout clears the flag only; the last name stays.
            EventInstance.EventAggregator.GetEvent<EvderiaAccountLogout>().Publish();
            Assert.False(_viewModel.IsUserLoggedIn);
            Assert.Equal("Anna", _viewModel.UserName);

            _licenseChecker.Raise(l => l.UserChanged += null, "Anna");
            // An empty name after a signed-in one leaves the user signed out.
            _licenseChecker.Raise(l => l.UserChanged += null, string.Empty);
            Assert.False(_viewModel.IsUserLoggedIn);
        }
    }
}
