using System.Windows.Media;
using Common.Infrastructure.Images;

namespace Common.Core.Images.Bitmap
{
    /// <summary>
    /// An image control that shows a bitmap.
    /// </summary>
    public class BitmapImageControl : IImageControl
    {
        public ImageSource Source { get; }

        public BitmapImageControl(ImageSource source)
        {
            Source = source;
        }
    }
}
