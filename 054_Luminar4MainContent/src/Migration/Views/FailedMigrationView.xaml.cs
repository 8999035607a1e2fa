/*
 * Code-behind for the failed-migration view; it only loads the layout defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Luminar4.MainContent.Migration.Views
{
    /// <summary>
    /// Interaction logic for FailedMigrationView.xaml
    /// </summary>
    public partial class FailedMigrationView : UserControl
    {
        public FailedMigrationView()
        {
            InitializeComponent();
        }
    }
}
