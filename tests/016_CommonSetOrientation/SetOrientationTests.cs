using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics;
using Common.SetOrientation.Models;
using Common.SetOrientation.ViewModels;
using Xunit;

namespace Tests.CommonSetOrientation
{
    /// <summary>
    /// The model's other jobs run over the render manager and WPF's Size, which do not load here.
    /// </summary>
    public class SetOrientationTests
    {
        [Fact]
        public void Done_LeavesForTheFiltersScreen()
        {
            NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.SetOrientation);

            new ToolBarSetOrientationViewModel(new SetOrientationModel(null)).DoneCommand.Execute();

            Assert.Equal(NavigationToViewEnum.Filters, NavigationManager.Instance.GetCurrentModule());
        }
    }
}
