/*
 * Goes to the transform view, and CanExecute asks CanNavigateToModule about that view, so enabling
 * and navigating use one target.
 */
using Common.Core.Models.Navgation.Base;
using Common.Infrastructure.Enums;

namespace Luminar.Core.Models.Navigation
{
    public class LuminarTranformNavigationModel : NavigateToModeModelBase
    {
        public override bool CanExecute()
        {
            return CanNavigateToModule(NavigationToViewEnum.TransformView);
        }

        public override void Execute()
        {
            Navigate(NavigationToViewEnum.TransformView);
        }
    }
}
