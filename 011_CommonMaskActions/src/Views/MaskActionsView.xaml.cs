/*
 * Code-behind for the mask-actions view. It builds the view's markup, then creates a
 * MaskActionsViewModel for the given image view and sets it as the DataContext that the bindings
 * use.
 */
using System.Windows.Controls;
using Common.Core.Interfaces.ImageView;
using Common.MaskActions.ViewModels;

namespace Common.MaskActions.Views
{
    public partial class MaskActionsView : UserControl
    {
        public MaskActionsView(IImageView imageView)
        {
            InitializeComponent();
            LoadDataContext(imageView);
        }

        private void LoadDataContext(IImageView imageView)
        {
            var viewModel = new MaskActionsViewModel(imageView);
            DataContext = viewModel;
        }
    }
}
