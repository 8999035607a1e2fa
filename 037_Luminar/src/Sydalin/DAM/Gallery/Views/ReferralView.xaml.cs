/*
 * Builds the control from its XAML and makes the supplied view model the source of its bindings.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Sydalin.UI.Managers;

namespace Sydalin.DAM.Gallery.Views
{
    /// <summary>
    /// Interaction logic for ReferralView.xaml
    /// </summary>
    public partial class ReferralView : UserControl
    {
        public ReferralView( INotifyPropertyChanged viewModel )
        {
            InitializeComponent();
            // Markup bindings without an explicit source resolve against this object.
            this.DataContext = viewModel;
        }
    }
}
