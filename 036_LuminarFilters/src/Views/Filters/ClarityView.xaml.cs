using System.Windows.Controls;

namespace Luminar.Filters.Views.Filters
{
    /// <summary>
    /// Interaction logic for ClarityView.xaml
    /// </summary>
    public partial class ClarityView : UserControl
    {
        public ClarityView()
        {
            // The clarity panel's controls exist only after this call.
            InitializeComponent();
        }
    }
}
