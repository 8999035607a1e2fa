/*
 * Code-behind for a WPF user control defined wholly in its XAML markup.
 */
using System.Windows.Controls;

namespace Luminar.Filters.Views.Filters
{
    /// <summary>
    /// Interaction logic for BrillianceWarmthView.xaml
    /// </summary>
    public partial class BrillianceWarmthView : UserControl
    {
        public BrillianceWarmthView()
        {
            // Loads the XAML element tree; named parts are usable only after this.
            InitializeComponent();
        }
    }
}
