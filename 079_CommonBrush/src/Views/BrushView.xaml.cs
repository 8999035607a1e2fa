using System.Windows.Controls;
using Common.Brush.Models;
using Common.Brush.ViewModels;
using Common.Core.Interfaces.Brush;
using Common.Core.Interfaces.ImageView;
using Common.Infrastructure.ApplicationEnvironment;
using Unity;

namespace Common.Brush.Views
{
    /// <summary>
    /// The mask brush mode over the image view.
    /// </summary>
    public partial class BrushView : UserControl
    {
        public BrushView(IImageView imageView)
        {
            InitializeComponent();
            LoadDataContext(imageView);
        }

        /// <summary>
        /// The brush model is the one the container keeps for the mask brush, so the mode the
        /// settings panel sets is the mode this view paints with.
        /// </summary>
        private void LoadDataContext(IImageView imageView)
        {
            var model = (BrushModel)IOContainer.Instance.Resolve<IPaintBrushModel>();
            var settingsViewModel = IOContainer.Instance.Resolve<PaintBrushSettingsViewModel>();
            DataContext = new BrushViewModel(imageView, model, settingsViewModel);
        }
    }
}
