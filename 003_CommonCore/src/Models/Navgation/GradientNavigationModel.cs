using Common.Core.Models.Navgation.Base;
using Common.Infrastructure.Enums;

namespace Common.Core.Models.Navgation
{
    /// <summary>
    /// Opens the gradient mask tool unless it is already shown.
    /// </summary>
    public class GradientNavigationModel : NavigateToModeModelBase
    {
        public override void Execute()
        {
            Navigate(NavigationToViewEnum.GradientMask);
        }

        public override bool CanExecute()
        {
            return CanNavigateToModule(NavigationToViewEnum.GradientMask);
        }
    }
}
