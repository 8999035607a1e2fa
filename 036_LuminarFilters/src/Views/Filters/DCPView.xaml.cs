using System.Windows.Controls;

namespace Luminar.Filters.Views.Filters
{
    /// <summary>
    /// Interaction logic for DCPView.xaml
    /// </summary>
    public partial class DCPView : UserControl
    {
        /// <summary>
        /// Builds the effect combobox declared in the XAML; there is no other logic.
        /// </summary>
        public DCPView()
        {
            InitializeComponent();
        }
    }
}
