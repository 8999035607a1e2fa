using System.Windows.Controls;

namespace Sydalin.DAM.Gallery.Views
{
    /// <summary>
    /// Interaction logic for EmptyFolderStateView.xaml
    /// </summary>
    public partial class EmptyFolderStateView : UserControl
    {
        /// <summary>
        /// Placeholder shown for a folder that holds no photos; it has no logic of its own.
        /// </summary>
        public EmptyFolderStateView()
        {
            InitializeComponent();
        }
    }
}
