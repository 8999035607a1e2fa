/*
 * Loads the control's XAML markup and binds it to the supplied view model, which reports changes
 * through property notifications.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Sydalin.UI.Managers;

namespace Sydalin.DAM.Gallery.Views
{
    /// <summary>
    /// Interaction logic for OrderPrintsView.xaml
    /// </summary>
    public partial class OrderPrintsView : UserControl
    {
        public OrderPrintsView( INotifyPropertyChanged viewModel )
        {
            InitializeComponent();
            // Markup bindings without an explicit source resolve against this object.
            this.DataContext = viewModel;
        }
    }
}
