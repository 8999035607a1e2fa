/*
 * Parameterless control that only loads its XAML markup and sets no DataContext of its own.
 */
using System.Windows.Controls;

namespace Sydalin.DAM.Gallery.Views
{
    /// <summary>
    /// Interaction logic for EmptyFilteredStateView.xaml
    /// </summary>
    public partial class EmptyFilteredStateView : UserControl
    {
        public EmptyFilteredStateView()
        {
            InitializeComponent();
        }
    }
}
