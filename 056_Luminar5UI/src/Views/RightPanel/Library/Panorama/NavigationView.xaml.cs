using Luminar.UI.Models;
using System.Windows.Controls;

namespace Luminar5.UI.Views.RightPanel.Library.Panorama
{
    public class NavigationView : UserControl
    {
        /// <summary>
        /// A step view, once shown, has its view model take the step's navigation parameter.
        /// </summary>
        protected void OnStepLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            (DataContext as BaseNavigationViewModel)?.LoadedCommand.Execute(null);
        }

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
