using System.Collections.Generic;
using System.Reflection;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Logics;
using Common.Web.Licensing;
using Unity;
using Xunit;
using static Common.Infrastructure.Logics.EventContainer;

namespace Tests.CommonInfrastructure
{
    public class NavigationManagerTests
    {
        [Fact]
        public void TheContainersNavigationManager_SeesTheModuleTheSharedOneNavigatedTo()
        {
            var navigationManager = new UnityContainer()
                .RegisterSingleton<INavigationManager, NavigationManager>()
                .Resolve<INavigationManager>();
            var module = NavigationManager.Instance.GetCurrentModule();
            try
            {
                NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Crop);

                Assert.True(navigationManager.IsCurrentModule(NavigationToViewEnum.Crop));
                Assert.True(navigationManager.IsInToolsMode());
                Assert.False(navigationManager.IsInExtendedToolsMode());
            }
            finally
            {
                NavigationManager.Instance.NavigateToModule(module);
            }
        }

        [Fact]
        public void ExitBrushModeAsync_LeavesTheBrushMode_AlsoAfterTheLayersToolFilledTheMask()
        {
            var module = NavigationManager.Instance.GetCurrentModule();
            try
            {
                // Dodge and burn's brush opens from the filter-masking module; another mask mode
                // is chosen, and the Layers tool's Fill goes to Modify while the mask stays open.
                NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.FilterMasking);
                NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Brush);
                NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.GradientMask);
                NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Modify);
                Assert.True(NavigationManager.Instance.IsInExtendedToolsMode());

                NavigationManager.Instance.ExitBrushModeAsync();
                Assert.True(NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.FilterMasking));

                // From the masking panel's list, the mask mode is left for the editor.
                NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.MaskingTabs);
                NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.LuminosityMask);
                NavigationManager.Instance.ExitBrushModeAsync();

                Assert.True(NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.Editor));
            }
            finally
            {
                NavigationManager.Instance.NavigateToModule(module);
            }
        }

        [Fact]
        public void WhileTheLicenceIsRefused_AnEditingModeIsRefused_AndTheSignInScreenStays()
        {
            var shown = new List<NavigationToViewEnum>();
            var navigation = EventInstance.EventAggregator.GetEvent<NavigationToModuleEvent>();
            var subscription = navigation.Subscribe(shown.Add, true);
            var module = NavigationManager.Instance.GetCurrentModule();
            try
            {
                // The sign-in screen locks the program through the licence client (the refusing
                // stand-in), as the navigation model does when it shows it.
                LicenseChecker.Instance.LockNavigation();
                NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.LoginRequest);
                NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Develop);
                // The first activated view and the overdue page ask to let go: the licence refuses.
                LicenseChecker.Instance.UnlockNavigation();
                NavigationManager.Instance.UnLockByLicense();
                NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Crop);

                Assert.True(NavigationManager.Instance.IsLockedByLicense);
                Assert.True(NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.Login));
                Assert.Equal(new[] { NavigationToViewEnum.Login }, shown);
            }
            finally
            {
                // No licence here lets go of the process-wide lock; the test drops it for the
                // tests that follow.
                typeof(NavigationManager).GetField("_licenseLock", BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, null);
                navigation.Unsubscribe(subscription);
                NavigationManager.Instance.NavigateToModule(module);
            }
        }
    }
}
