using System.Windows.Controls;

namespace Luminar.Filters.Views.Filters
{
    /// <summary>
    /// Interaction logic for FilterBlendModeView.xaml
    /// </summary>
    public partial class FilterBlendModeView : UserControl
    {
        /// <summary>
        /// Its XAML holds only an empty grid, and this view adds no behaviour.
        /// </summary>
        public FilterBlendModeView()
        {
            InitializeComponent();
        }
    }
}
