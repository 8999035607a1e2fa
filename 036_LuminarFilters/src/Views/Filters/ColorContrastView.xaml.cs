using System.Windows.Controls;

namespace Luminar.Filters.Views.Filters
{
    /// <summary>
    /// Interaction logic for ColorContrastView.xaml
    /// </summary>
    public partial class ColorContrastView : UserControl
    {
        public ColorContrastView()
        {
            // The colour contrast controls exist only after this call.
            InitializeComponent();
        }
    }
}
