/*
 * Drives the shared NavigationManager singleton through the erase and clone navigation models. It
 * checks which module each one opens and that each turns itself off while that module is shown.
 * Every scenario first navigates to Crop, so the result does not depend on the module an earlier
 * test left current.
 */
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
            // CanExecute follows the current module, so it is false as soon as Erase is shown.
            Assert.False(erase.CanExecute());
        }

        [Fact]
        public void CloneKeyAndPanel_OpenTheModeTheFactoryShowsAsCloneStamp()
        {
            // The older editor's clone command, then the clone panel's module, as its instrument navigates.
            NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Crop);
            var clone = new LuminarCloneNStampNavigationModel();
            clone.Execute();

            // The clone command lands on the module that IsCurrentModule reports for CloneStamp.
            Assert.True(NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.CloneStamp));
            // The brush keys test the clone view under their name.
            Assert.True(NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.ColorAndSkinView));

            NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Crop);
            // Opening the clone view through the instrument value also counts as CloneStamp. The
            // clone command is therefore off whichever way the view was reached.
            NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.CloneStampInstrument);
            Assert.True(NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.CloneStamp));
            Assert.False(clone.CanExecute());
        }
    }
}
