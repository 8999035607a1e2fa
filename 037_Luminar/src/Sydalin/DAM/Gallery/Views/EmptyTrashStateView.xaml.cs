using System.Windows.Controls;

namespace Sydalin.DAM.Gallery.Views
{
    /// <summary>
    /// Interaction logic for EmptyTrashStateView.xaml
    /// </summary>
    public partial class EmptyTrashStateView : UserControl
    {
        /// <summary>
        /// Placeholder shown when the trash is empty; it has no logic of its own.
        /// </summary>
        public EmptyTrashStateView()
        {
            InitializeComponent();
        }
    }
}
