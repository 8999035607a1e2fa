/*
 * Code-behind for a WPF user control whose layout and bindings all live in its XAML.
 */
using System.Windows.Controls;

namespace Luminar.Filters.Views.Filters
{
    /// <summary>
    /// Interaction logic for AdjustableGradientView.xaml
    /// </summary>
    public partial class AdjustableGradientView : UserControl
    {
        public AdjustableGradientView()
        {
            // Builds the element tree from the XAML; without this call the control stays empty.
            InitializeComponent();
        }
    }
}
