/*
 * Builds the control from its XAML markup and makes the supplied view model the source for its
 * bindings.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Sydalin.UI.Managers;

namespace Sydalin.DAM.Gallery.Views
{
    /// <summary>
    /// Interaction logic for EducationView.xaml
    /// </summary>
    public partial class EducationView : UserControl
    {
        public EducationView( INotifyPropertyChanged viewModel )
        {
            InitializeComponent();
            // Markup bindings without an explicit source resolve against this object.
            this.DataContext = viewModel;
        }
    }
}
