using Luminar.DAM.Gallery.ViewModels;
using System.Windows.Controls;

namespace Luminar.DAM.Gallery.Views
{
    /// <summary>
    /// Interaction logic for GalleryView.xaml
    /// </summary>
    public partial class GalleryView : UserControl
    {
        #region Public Methods
        /// <summary>
        /// The view that the navigation factory makes; its view model is the one the view models'
        /// locator registers for it.
        /// </summary>
        public GalleryView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The view model is injected by the container and becomes the binding source for the whole
        /// view.
        /// </summary>
        public GalleryView(GalleryViewModel viewModel)
        {
            InitializeComponent();

            this.DataContext = viewModel;
        }
        #endregion
    }
}
