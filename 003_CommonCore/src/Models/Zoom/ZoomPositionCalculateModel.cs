using System;
using System.Windows;
using Common.Core.Models.Image;

namespace Common.Core.Models.Zoom
{
    /// <summary>
    /// Keeps the shown part of a zoomed image inside the image while it is moved or zoomed to a point.
    /// </summary>
    public class ZoomPositionCalculateModel
    {
        private readonly ImageStateInfo _imageStateInfo;

        public ZoomPositionCalculateModel(ImageStateInfo imageStateInfo)
        {
            _imageStateInfo = imageStateInfo;
        }

        /// <summary>
        /// Whether the scaled image is larger than the grid, so that it can be moved.
        /// </summary>
        public bool IsCanMoveImage(double scale)
        {
            var grid = _imageStateInfo.ImagesGridSizeWithDpiScale;
            var image = _imageStateInfo.ImagePixelSize;
            return !grid.IsEmpty && (image.Width * scale > grid.Width + 0.5 || image.Height * scale > grid.Height + 0.5);
        }

        /// <summary>
        /// The position after the image was dragged by the offset.
        /// </summary>
        public Point MoveImage(Vector offset, Point currentPosition, double scale)
        {
            var dpiScale = _imageStateInfo.DpiScale;
            var position = _imageStateInfo.Position;
            return CheckPositionImage(new Point(position.X - offset.X * dpiScale, position.Y - offset.Y * dpiScale), scale);
        }

        /// <summary>
        /// The position that keeps the image pixel under the screen point at the new scale.
        /// </summary>
        public Point ZoomImageToPoint(double scale, System.Drawing.Point pixel, Point screenPoint)
        {
            var dpiScale = _imageStateInfo.DpiScale;
            return CheckPositionImage(new Point(pixel.X * scale - screenPoint.X * dpiScale, pixel.Y * scale - screenPoint.Y * dpiScale), scale);
        }

        /// <summary>
        /// The position moved back inside the image, or to the origin on a side where the image is
        /// smaller than the grid.
        /// </summary>
        public Point CheckPositionImage(Point position, double scale)
        {
            var grid = _imageStateInfo.ImagesGridSizeWithDpiScale;
            var image = _imageStateInfo.ImagePixelSize;
            if (grid.IsEmpty)
            {
                return new Point(0, 0);
            }

            var maxX = Math.Max(0, image.Width * scale - grid.Width);
            var maxY = Math.Max(0, image.Height * scale - grid.Height);
            return new Point(Math.Max(0, Math.Min(maxX, position.X)), Math.Max(0, Math.Min(maxY, position.Y)));
        }
    }
}
