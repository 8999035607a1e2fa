using Common.Core.Interfaces;
using Common.Core.Interfaces.ImageView;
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
        /// view's view model as its IImageViewModel. Without a render manager, the container's is used.
        /// </summary>
        public SunRaysView(IImageView imageView, IRenderManager renderManager = null)
        {
            this.InitializeComponent();
            LoadDataContext(imageView, renderManager);
        }

        private void LoadDataContext(IImageView imageView, IRenderManager renderManager)
        {
            var viewModel = new SunRaysViewModel(renderManager ?? Infrastructure.ApplicationEnvironment.IOContainer.Instance.Resolve<IRenderManager>(), imageView);
            this.DataContext = viewModel;
        }
    }
}
