using System;
using System.Windows;
using Common.Core.Models.Image;

namespace Common.Core.Models.Zoom
{
    /// <summary>
    /// Maps between the image's pixels and the part of it on screen. The position is the top left of the shown part in device pixels of the scaled image; screen points are in device-independent units.
    /// </summary>
    public class PartImageCalculateModel
    {
        private readonly ImageStateInfo _imageStateInfo;

        public PartImageCalculateModel(ImageStateInfo imageStateInfo)
        {
            _imageStateInfo = imageStateInfo;
        }

        /// <summary>
        /// The shown part of the image, in its pixels.
        /// </summary>
        public System.Drawing.Rectangle GetVisibleImageRect(double scale, Point position)
        {
            var image = _imageStateInfo.ImagePixelSize;
            var grid = _imageStateInfo.ImagesGridSizeWithDpiScale;
            if (scale <= 0 || grid.IsEmpty)
            {
                return new System.Drawing.Rectangle(System.Drawing.Point.Empty, image);
            }

            var x = (int)Math.Floor(position.X / scale);
            var y = (int)Math.Floor(position.Y / scale);
            var width = (int)Math.Min(image.Width - x, Math.Ceiling(grid.Width / scale));
            var height = (int)Math.Min(image.Height - y, Math.Ceiling(grid.Height / scale));
            return new System.Drawing.Rectangle(x, y, Math.Max(0, width), Math.Max(0, height));
        }

        public System.Drawing.Point GetImagePointInPixel(double scale, Point position, Point mousePosition)
        {
            var point = GetImagePoint(scale, position, mousePosition);
            return new System.Drawing.Point((int)Math.Floor(point.X), (int)Math.Floor(point.Y));
        }

        /// <summary>
        /// The screen point that shows the given image pixel.
        /// </summary>
        public Point GetPixelPointFromImagePoint(double scale, Point position, Point imagePoint)
        {
            var dpiScale = _imageStateInfo.DpiScale;
            return new Point((imagePoint.X * scale - position.X) / dpiScale, (imagePoint.Y * scale - position.Y) / dpiScale);
        }

        /// <summary>
        /// The image point, in pixels, under the screen point.
        /// </summary>
        public Point GetImagePoint(double scale, Point position, Point mousePosition)
        {
            var dpiScale = _imageStateInfo.DpiScale;
            return new Point((position.X + mousePosition.X * dpiScale) / scale, (position.Y + mousePosition.Y * dpiScale) / scale);
        }

        /// <summary>
        /// The size the shown part takes on screen.
        /// </summary>
        public Size GetPartImageSize(double scale)
        {
            var image = _imageStateInfo.ImagePixelSize;
            var grid = _imageStateInfo.ImagesGridSizeWithDpiScale;
            var width = image.Width * scale;
            var height = image.Height * scale;
            if (!grid.IsEmpty)
            {
                width = Math.Min(width, grid.Width);
                height = Math.Min(height, grid.Height);
            }

            return new Size(width / _imageStateInfo.DpiScale, height / _imageStateInfo.DpiScale);
        }
    }
}
