using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Common.Infrastructure.Common
{
    /// <summary>
    /// Prepares the images that the share views show: their icons and a small preview of the image.
    /// </summary>
    public static class PrepareImageHelper
    {
        /// <summary>
        /// Loads the icon at the pack URI at once and freezes it, so any thread may show it.
        /// </summary>
        public static ImageSource IconForShare(string uri)
        {
            var icon = new BitmapImage();
            icon.BeginInit();
            icon.UriSource = new Uri(uri, UriKind.RelativeOrAbsolute);
            icon.CacheOption = BitmapCacheOption.OnLoad;
            icon.EndInit();
            icon.Freeze();
            return icon;
        }

        /// <summary>
        /// Scales the image so that its longer side is maxSize; a smaller image is kept as it is.
        /// </summary>
        public static BitmapSource ConvertToSmallImage(BitmapSource image, int maxSize)
        {
            var scale = maxSize / Math.Max(image.Width, image.Height);
            if (scale >= 1)
            {
                return image;
            }

            var smallImage = new TransformedBitmap(image, new ScaleTransform(scale, scale));
            smallImage.Freeze();
            return smallImage;
        }
    }
}
