using Luminar.UI.Models;
using System.Windows.Controls;

namespace Luminar5.UI.Views.RightPanel.Library.Panorama
{
    public class NavigationView : UserControl
    {
        /// <summary>
        /// Does nothing unless the DataContext is a BaseNavigationViewModel.
        /// </summary>
        public void Clean()
        {
            if (DataContext is BaseNavigationViewModel vm)
            {
                vm.CleanData();
            }
        }
    }
}
