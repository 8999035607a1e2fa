using Common.GLImageView.Views;
using Common.SunRays.ViewModels;
using System.Windows.Controls;
using Unity;

namespace Common.SunRays.Views
{
    /// <summary>
    /// SunRaysView.xaml 的交互逻辑
    /// </summary>
    public partial class SunRaysView : UserControl
    {
        /// <summary>
        /// The image view is passed in rather than resolved, because the view model reads the image
        /// view's data context as its IImageViewModel.
        /// </summary>
        public SunRaysView(Common.GLImageView.Views.GLImageView imageView)
        {
            this.InitializeComponent();
            LoadDataContext(imageView);
        }

        private void LoadDataContext(Common.GLImageView.Views.GLImageView imageView)
        {
            var viewModel = new SunRaysViewModel(Infrastructure.ApplicationEnvironment.IOContainer.Instance.Resolve<Core.Interfaces.IRenderManager>(), imageView);
            this.DataContext = viewModel;
        }
    }
}
