/*
 * Code-behind for the gallery header control; the constructor only loads the control's XAML markup
 * through InitializeComponent.
 */
namespace Sydalin.DAM.Gallery.Views
{
    using System.Windows.Controls;

    public partial class GalleryHeaderView : UserControl
    {
        #region Public Methods
        public GalleryHeaderView()
        {
            this.InitializeComponent();
        }
        #endregion
    }
}
