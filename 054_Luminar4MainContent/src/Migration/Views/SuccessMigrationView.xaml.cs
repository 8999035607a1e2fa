/*
 * Code-behind for the migration success view; it only loads the layout defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Luminar4.MainContent.Migration.Views
{
    /// <summary>
    /// Interaction logic for SuccessMigrationView.xaml
    /// </summary>
    public partial class SuccessMigrationView : UserControl
    {
        public SuccessMigrationView()
        {
            InitializeComponent();
        }
    }
}
