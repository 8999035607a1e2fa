using System.Windows.Controls;
using Common.Core.Interfaces.ImageView;
using Common.Infrastructure.ApplicationEnvironment;
using Common.LinearGradient.Models;
using Common.LinearGradient.ViewModels;
using Unity;

namespace Common.LinearGradient.Views
{
    /// <summary>
    /// The linear gradient mask mode over the image view.
    /// </summary>
    public partial class LinearGradientView : UserControl
    {
        public LinearGradientView(IImageView imageView)
        {
            InitializeComponent();
            LoadDataContext(imageView);
        }

        /// <summary>
        /// The model and the settings panel are the container's single ones.
        /// </summary>
        private void LoadDataContext(IImageView imageView)
        {
            var model = IOContainer.Instance.Resolve<LinearGradientModel>();
            var settingsViewModel = IOContainer.Instance.Resolve<LinearGradientSettingsViewModel>();
            DataContext = new LinearGradientViewModel(imageView, model, settingsViewModel);
        }
    }
}
