using System.Windows.Controls;

namespace Sydalin.DAM.Gallery.Views
{
    /// <summary>
    /// Interaction logic for EmptyAlbumStateView.xaml
    /// </summary>
    public partial class EmptyAlbumStateView : UserControl
    {
        /// <summary>
        /// Placeholder shown for an album with no photos; it has no data context of its own.
        /// </summary>
        public EmptyAlbumStateView()
        {
            InitializeComponent();
        }
    }
}
