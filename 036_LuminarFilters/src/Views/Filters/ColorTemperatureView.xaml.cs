/*
 * Code-behind for a WPF user control whose content and bindings live in XAML.
 */
using System.Windows.Controls;

namespace Luminar.Filters.Views.Filters
{
    /// <summary>
    /// Interaction logic for ColorTemperatureView.xaml
    /// </summary>
    public partial class ColorTemperatureView : UserControl
    {
        public ColorTemperatureView()
        {
            // Creates the XAML-defined elements; without it the control has no content.
            InitializeComponent();
        }
    }
}
