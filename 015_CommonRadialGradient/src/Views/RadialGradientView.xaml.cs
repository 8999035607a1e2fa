using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Common.Core.Interfaces;
using Common.Core.Interfaces.ImageView;
using Common.GLImageView.Views;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.RadialGradient.ViewModels;
using Unity;

namespace Common.RadialGradient.Views
{
    /// <summary>
    /// Interaction logic for RadialGradientView.xaml
    /// </summary>
    public partial class RadialGradientView
    {
        /// <summary>
        /// Takes the image view from the caller rather than from the container, because the view
        /// model reads that view's DataContext as its image view model.
        /// </summary>
        public RadialGradientView(IImageView imageView)
        {
            InitializeComponent();
            LoadDataContext(imageView);
        }

        private void LoadDataContext(IImageView imageView)
        {
            // Both managers are resolved here and handed to the view model, which takes the
            // container's gradient model.
            var renderManager = IOContainer.Instance.Resolve<IRenderManager>();
            var layersManager = IOContainer.Instance.Resolve<ILayersManager>();

            var viewModel = new RadialGradientViewModel(renderManager, layersManager, imageView);
            DataContext = viewModel;
        }
    }
}
