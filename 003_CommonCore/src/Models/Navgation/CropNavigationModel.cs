using Common.Core.Models.Navgation.Base;
using Common.Infrastructure.Enums;

namespace Common.Core.Models.Navgation
{
    /// <summary>
    /// Opens the crop tool unless it is already shown.
    /// </summary>
    public class CropNavigationModel : NavigateToModeModelBase
    {
        public override void Execute()
        {
            Navigate(NavigationToViewEnum.Crop);
        }

        public override bool CanExecute()
        {
            return CanNavigateToModule(NavigationToViewEnum.Crop);
        }
    }
}
