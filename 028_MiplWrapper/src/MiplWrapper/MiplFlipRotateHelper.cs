using System.Drawing;

namespace MiplWrapper
{
    /// <summary>
    /// Sizes under the engine's orientations.
    /// </summary>
    public static class MiplFlipRotateHelper
    {
        /// <summary>
        /// The size the image takes once oriented: width and height change places under a quarter turn.
        /// </summary>
        public static Size GetFlipRotateSize(Size size, ImageOrientationEnum orientation)
        {
            switch (orientation)
            {
                case ImageOrientationEnum.kMiplImageOrientationRotate90:
                case ImageOrientationEnum.kMiplImageOrientationRotate90Flip:
                case ImageOrientationEnum.kMiplImageOrientationRotate270:
                case ImageOrientationEnum.kMiplImageOrientationRotate270Flip:
                    return new Size(size.Height, size.Width);
                default:
                    return size;
            }
        }

        /// <summary>
        /// Where a point of the stored image of the given size lies once the image is oriented: the
        /// image is turned clockwise by the orientation's quarter turns, then mirrored. Under
        /// Rotate90 a 400x300 image's point (100, 50) lands at (250, 100).
        /// </summary>
        public static Point GetVisualPoint(Point point, Size size, ImageOrientationEnum orientation)
        {
            int x = point.X, y = point.Y, w = size.Width, h = size.Height;
            switch (orientation)
            {
                case ImageOrientationEnum.kMiplImageOrientationNormalFlipX:
                    return new Point(w - x, y);
                case ImageOrientationEnum.kMiplImageOrientationNormalFlipY:
                    return new Point(x, h - y);
                case ImageOrientationEnum.kMiplImageOrientationNormalFlipXY:
                    return new Point(w - x, h - y);
                case ImageOrientationEnum.kMiplImageOrientationRotate90:
                    return new Point(h - y, x);
                case ImageOrientationEnum.kMiplImageOrientationRotate90Flip:
                    return new Point(y, x);
                case ImageOrientationEnum.kMiplImageOrientationRotate270:
                    return new Point(y, w - x);
                case ImageOrientationEnum.kMiplImageOrientationRotate270Flip:
                    return new Point(h - y, w - x);
                default:
                    return point;
            }
        }

        /// <summary>
        /// Undoes GetVisualPoint: the point of the oriented image back on the stored image of the
        /// given size.
        /// </summary>
        public static Point GetFlipRotatePoint(Point point, Size size, ImageOrientationEnum orientation)
        {
            int u = point.X, v = point.Y, w = size.Width, h = size.Height;
            switch (orientation)
            {
                case ImageOrientationEnum.kMiplImageOrientationNormalFlipX:
                    return new Point(w - u, v);
                case ImageOrientationEnum.kMiplImageOrientationNormalFlipY:
                    return new Point(u, h - v);
                case ImageOrientationEnum.kMiplImageOrientationNormalFlipXY:
                    return new Point(w - u, h - v);
                case ImageOrientationEnum.kMiplImageOrientationRotate90:
                    return new Point(v, h - u);
                case ImageOrientationEnum.kMiplImageOrientationRotate90Flip:
                    return new Point(v, u);
                case ImageOrientationEnum.kMiplImageOrientationRotate270:
                    return new Point(w - v, u);
                case ImageOrientationEnum.kMiplImageOrientationRotate270Flip:
                    return new Point(w - v, h - u);
                default:
                    return point;
            }
        }
    }
}
