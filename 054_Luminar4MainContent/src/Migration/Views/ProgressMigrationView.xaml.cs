/*
 * Code-behind for the migration progress view; it only loads the layout defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Luminar4.MainContent.Migration.Views
{
    /// <summary>
    /// Interaction logic for ProgressMigrationView.xaml
    /// </summary>
    public partial class ProgressMigrationView : UserControl
    {
        public ProgressMigrationView()
        {
            InitializeComponent();
        }
    }
}
