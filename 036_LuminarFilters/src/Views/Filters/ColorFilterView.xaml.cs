using System.Windows.Controls;

namespace Luminar.Filters.Views.Filters
{
    /// <summary>
    /// Interaction logic for ColorFilterView.xaml
    /// </summary>
    public partial class ColorFilterView : UserControl
    {
        public ColorFilterView()
        {
            // The colour filter controls exist only after this call.
            InitializeComponent();
        }
    }
}
