using Common.Core.Models.Navgation.Base;
using Common.Infrastructure.Enums;

namespace Common.Core.Models.Navgation
{
    /// <summary>
    /// Opens the brush tool unless it is already shown.
    /// </summary>
    public class BrushNavigationModel : NavigateToModeModelBase
    {
        public override void Execute()
        {
            Navigate(NavigationToViewEnum.Brush);
        }

        public override bool CanExecute()
        {
            return CanNavigateToModule(NavigationToViewEnum.Brush);
        }
    }
}
