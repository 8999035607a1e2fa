/*
 * Code-behind that only loads this toolbar's XAML; the gradient view model picks this control for
 * two application IDs.
 */
using System.Windows.Controls;

namespace Common.RadialGradient.Views
{
    /// <summary>
    /// Interaction logic for ToolBarRadialGradientLuminarView.xaml
    /// </summary>
    public partial class ToolBarRadialGradientLuminarView : UserControl
    {
        public ToolBarRadialGradientLuminarView()
        {
            InitializeComponent();
        }
    }
}
