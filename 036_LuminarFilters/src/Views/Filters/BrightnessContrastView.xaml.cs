/*
 * Code-behind for a WPF user control whose layout and bindings are set in XAML.
 */
using System.Windows.Controls;

namespace Luminar.Filters.Views.Filters
{
    /// <summary>
    /// Interaction logic for BrightnessContrastView.xaml
    /// </summary>
    public partial class BrightnessContrastView : UserControl
    {
        public BrightnessContrastView()
        {
            // Builds the control's content from its XAML; omitting it leaves the control blank.
            InitializeComponent();
        }
    }
}
