using System.Windows.Controls;

namespace Common.Crop.Views
{
    /// <summary>
    /// The crop mode's view over the image, which the navigation factory shows in the crop mode;
    /// the view models locator pairs it with ICropImageViewModel.
    /// </summary>
    public partial class CropImageView : UserControl
    {
        public CropImageView()
        {
            InitializeComponent();
        }
    }
}
