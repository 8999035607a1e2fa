using System.Windows.Controls;
using Common.Animation.ViewModels;
using Common.Core.Interfaces.ImageView;

namespace Common.Animation.Views
{
    /// <summary>
    /// The video mode (isVideo true) or the animation mode over the image view; each view gets its
    /// own view model.
    /// </summary>
    public partial class AnimationView : UserControl
    {
        public AnimationView(IImageView imageView, bool isVideo)
        {
            InitializeComponent();
            DataContext = new AnimationViewModel(imageView, isVideo);
        }
    }
}
