using System.Windows.Controls;

namespace Luminar.Filters.Views.Filters
{
    /// <summary>
    /// Interaction logic for CrossProcessingView.xaml
    /// </summary>
    public partial class CrossProcessingView : UserControl
    {
        public CrossProcessingView()
        {
            // The cross-processing panel's controls exist only after this call.
            InitializeComponent();
        }
    }
}
