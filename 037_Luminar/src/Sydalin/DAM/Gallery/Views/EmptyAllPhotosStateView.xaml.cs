/*
 * Parameterless control that only loads its XAML markup and sets no DataContext of its own.
 */
using System.Windows.Controls;

namespace Sydalin.DAM.Gallery.Views
{
    /// <summary>
    /// Interaction logic for EmptyAllPhotosStateView.xaml
    /// </summary>
    public partial class EmptyAllPhotosStateView : UserControl
    {
        public EmptyAllPhotosStateView()
        {
            InitializeComponent();
        }
    }
}
