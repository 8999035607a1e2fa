using Common.Core.Models.Navgation.Base;
using Common.Infrastructure.Enums;

namespace Common.Core.Models.Navgation
{
    /// <summary>
    /// Opens the move tool unless it is already shown.
    /// </summary>
    public class MoveNavigationModel : NavigateToModeModelBase
    {
        public override void Execute()
        {
            Navigate(NavigationToViewEnum.Move);
        }

        public override bool CanExecute()
        {
            return CanNavigateToModule(NavigationToViewEnum.Move);
        }
    }
}
