using System.Windows;
using System.Windows.Controls;
using Luminar.DAM.TopMenu.ViewModels;

namespace Luminar.DAM.TopMenu.Views
{
    /// <summary>
    /// Interaction logic for TopMenuView.xaml
    /// </summary>
    public partial class TopMenuView : UserControl
    {
        public TopMenuView()
        {
            // backgroundItem and the menu exist only after this loads the XAML.
            InitializeComponent();
        }

        /// <summary>
        /// A menu that opens shows its items enabled as their commands say now.
        /// </summary>
        private void OnSubmenuOpened(object sender, RoutedEventArgs e)
        {
            (DataContext as TopMenuViewModel)?.RefreshCommands();
        }
    }
}
