using Common.Core.Models.Navgation.Base;
using Common.Infrastructure.Enums;

namespace Common.Core.Models.Navgation
{
    /// <summary>
    /// Opens the radial gradient mask tool unless it is already shown.
    /// </summary>
    public class RadialNavigationModel : NavigateToModeModelBase
    {
        public override void Execute()
        {
            Navigate(NavigationToViewEnum.RadialMask);
        }

        public override bool CanExecute()
        {
            return CanNavigateToModule(NavigationToViewEnum.RadialMask);
        }
    }
}
