/*
 * Code-behind for a WPF user control defined entirely by its XAML markup.
 */
using System.Windows.Controls;

namespace Luminar.Filters.Views.Filters
{
    /// <summary>
    /// Interaction logic for AdvancedContrastView.xaml
    /// </summary>
    public partial class AdvancedContrastView : UserControl
    {
        public AdvancedContrastView()
        {
            // Loads the XAML content; named elements exist only after this call returns.
            InitializeComponent();
        }
    }
}
