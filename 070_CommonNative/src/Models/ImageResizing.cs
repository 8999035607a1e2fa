using System;
using System.Drawing;

namespace Common.Native.Models
{
    /// <summary>
    /// Sizes for rendering an image: scaled down to fit a box with its aspect ratio kept, never
    /// scaled up.
    /// </summary>
    public class ImageResizing
    {
        /// <summary>
        /// The box a whole image is fitted into to show it on screen.
        /// </summary>
        private static readonly Size FitToScreenSize = new Size(1920, 1080);

        /// <summary>
        /// The largest side the image engine renders.
        /// </summary>
        private const int MaxImageSide = 16384;

        public Size GetFitToScreenImageSize(Size imageSize)
        {
            return GetMaxPossibleImageSize(imageSize, FitToScreenSize.Width, FitToScreenSize.Height);
        }

        public Size GetMaxPossibleImageSize(Size imageSize)
        {
            return GetMaxPossibleImageSize(imageSize, MaxImageSide, MaxImageSide);
        }

        public Size GetMaxPossibleImageSize(Size imageSize, int maxWidth, int maxHeight)
        {
            if (imageSize.Width <= 0 || imageSize.Height <= 0 || maxWidth <= 0 || maxHeight <= 0)
            {
                return imageSize;
            }

            var scale = Math.Min(1.0, Math.Min((double)maxWidth / imageSize.Width, (double)maxHeight / imageSize.Height));
            return new Size(Math.Max(1, (int)Math.Round(imageSize.Width * scale)), Math.Max(1, (int)Math.Round(imageSize.Height * scale)));
        }

        /// <summary>
        /// The size of the quick low-quality render: the image fitted into half the grid.
        /// </summary>
        public Size GetLowImageSize(Size imageSize, int gridWidth, int gridHeight)
        {
            return GetMaxPossibleImageSize(imageSize, Math.Max(1, gridWidth / 2), Math.Max(1, gridHeight / 2));
        }
    }
}
