using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Logics;
using Unity;
using Xunit;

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
    }
}
