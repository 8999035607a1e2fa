/*
 * Navigates to the clone and stamp view, and CanExecute asks CanNavigateToModule about that same
 * view, so the target and the check match.
 */
using Common.Core.Models.Navgation.Base;
using Common.Infrastructure.Enums;

namespace Luminar.Core.Models.Navigation
{
    public class LuminarCloneNStampNavigationModel : NavigateToModeModelBase
    {
        public override void Execute()
        {
            Navigate(NavigationToViewEnum.CloneNStampView);
        }

        public override bool CanExecute()
        {
            return CanNavigateToModule(NavigationToViewEnum.CloneNStampView);
        }
    }
}
