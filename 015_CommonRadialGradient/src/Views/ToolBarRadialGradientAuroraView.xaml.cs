/*
 * Code-behind for a toolbar user control that only loads its XAML; the gradient view model picks
 * it by application ID.
 */
using System.Windows.Controls;

namespace Common.RadialGradient.Views
{
    /// <summary>
    /// Interaction logic for ToolBarRadialGradientAuroraView.xaml
    /// </summary>
    public partial class ToolBarRadialGradientAuroraView : UserControl
    {
        public ToolBarRadialGradientAuroraView()
        {
            InitializeComponent();
        }
    }
}
