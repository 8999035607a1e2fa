using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics;
using Luminar.Core.Models.Navigation;
using Xunit;

namespace Tests.LuminarCore
{
    public class NavigationModelTests
    {
        [Fact]
        public void EraseTool_OpensTheEraseMode_ThenIsOffWhileItIsShown()
        {
            NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Crop);
            var erase = new LuminarEraseNavigationModel();
            Assert.True(erase.CanExecute());

            erase.Execute();

            Assert.True(NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.Erase));
            Assert.False(erase.CanExecute());
        }
    }
}
