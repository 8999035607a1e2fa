/*
 * Code-behind for the confirm-on-open migration view; it only loads the layout defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Luminar4.MainContent.Migration.Views
{
    /// <summary>
    /// Interaction logic for ConfirmOnOpenMigrationView.xaml
    /// </summary>
    public partial class ConfirmOnOpenMigrationView : UserControl
    {
        public ConfirmOnOpenMigrationView()
        {
            InitializeComponent();
        }
    }
}
