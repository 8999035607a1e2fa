/*
 * Code-behind that only loads its XAML markup; what the view shows and does is defined by the
 * markup and its bindings.
 */
using Luminar.UI.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Luminar.UI.Views.Trial
{
    /// <summary>
    /// Interaction logic for SubscriptionOverdueView.xaml
    /// </summary>
    public partial class SubscriptionOverdueView : UserControl
    {
        public SubscriptionOverdueView()
        {
            InitializeComponent();
        }
    }
}
