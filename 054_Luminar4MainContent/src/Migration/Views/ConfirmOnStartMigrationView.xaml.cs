/*
 * Code-behind for the confirm-on-startup migration view; it only loads the layout defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Luminar4.MainContent.Migration.Views
{
    /// <summary>
    /// Interaction logic for ConfirmOnStartMigrationView.xaml
    /// </summary>
    public partial class ConfirmOnStartMigrationView : UserControl
    {
        public ConfirmOnStartMigrationView()
        {
            InitializeComponent();
        }


    }
}
