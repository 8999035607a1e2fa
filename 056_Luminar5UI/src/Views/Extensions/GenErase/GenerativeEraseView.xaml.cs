using System.ComponentModel;
using System.Windows.Controls;

namespace Luminar5.UI.Views.Extensions.GenErase
{
    /// <summary>
    /// The image view of the generative tools (erase, swap, expand): one view class, each tool's
    /// view model as its DataContext, which the navigation tells when it is shown and left.
    /// </summary>
    public partial class GenerativeEraseView : UserControl
    {
        public GenerativeEraseView(INotifyPropertyChanged viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
