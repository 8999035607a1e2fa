/*
 * Loads the control's XAML markup and binds it to the view model the caller passes in.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Sydalin.UI.Managers;

namespace Sydalin.DAM.Gallery.Views
{
    /// <summary>
    /// Interaction logic for CreativeLibraryView.xaml
    /// </summary>
    public partial class CreativeLibraryView : UserControl
    {
        public CreativeLibraryView( INotifyPropertyChanged viewModel )
        {
            InitializeComponent();
            // Every markup binding without its own source reads from this view model and its
            // change notifications.
            this.DataContext = viewModel;
        }
    }
}
