using System.Windows.Controls;

namespace Luminar.Filters.Views.Filters
{
    /// <summary>
    /// Interaction logic for ColorBalanceView.xaml
    /// </summary>
    public partial class ColorBalanceView : UserControl
    {
        public ColorBalanceView()
        {
            // The colour balance controls exist only after this call.
            InitializeComponent();
        }
    }
}
