using System;
using System.Drawing;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MiplWrapper
{
    /// <summary>
    /// A copy of an image's pixels (8-bit BGRA, row after row), held apart from the engine.
    /// </summary>
    public class MiplImageData
    {
        public MiplImageData(int width, int height, byte[] pixels)
        {
            Width = width;
            Height = height;
            Pixels = pixels ?? throw new ArgumentNullException(nameof(pixels));
        }

        public int Width { get; }

        public int Height { get; }

        public byte[] Pixels { get; }

        public Size GetSize() => new Size(Width, Height);

        /// <summary>
        /// The pixels as a bitmap scaled to fit the size; an empty size gives the image's own size.
        /// </summary>
        public BitmapSource GetImage(Size size)
        {
            BitmapSource image = BitmapSource.Create(Width, Height, 96, 96, PixelFormats.Bgra32, null, Pixels, Width * 4);
            if (!size.IsEmpty && size.Width > 0 && size.Height > 0 && (size.Width != Width || size.Height != Height))
            {
                var scale = Math.Min((double)size.Width / Width, (double)size.Height / Height);
                image = new TransformedBitmap(image, new ScaleTransform(scale, scale));
            }

            image.Freeze();
            return image;
        }

        /// <summary>
        /// As GetImage: the stand-in engine keeps no colour profiles, so the pixels are shown as
        /// they are.
        /// </summary>
        public BitmapSource GetImageConvertToMonitorColorProfile(Size size) => GetImage(size);
    }
}
