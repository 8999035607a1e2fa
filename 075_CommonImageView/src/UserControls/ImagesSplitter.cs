using System.Windows.Controls;

namespace Common.ImageView.UserControls
{
    /// <summary>
    /// The layer of an image view that splits it between the image before and after editing.
    /// </summary>
    public class ImagesSplitter : UserControl
    {
    }
}
