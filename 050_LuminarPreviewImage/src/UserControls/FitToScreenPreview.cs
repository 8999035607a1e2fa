using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Luminar.PreviewImage.UserControls
{
    /// <summary>
    /// Shows the preview fitted to the view: an image bound to the view model's Image, scaled
    /// uniformly.
    /// </summary>
    public class FitToScreenPreview : UserControl
    {
        public FitToScreenPreview()
        {
            var image = new Image { Stretch = Stretch.Uniform };
            image.SetBinding(Image.SourceProperty, new Binding("Image"));
            Content = image;
        }
    }
}
