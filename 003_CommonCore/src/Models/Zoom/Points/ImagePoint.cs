using System.Windows;

namespace Common.Core.Models.Zoom.Points
{
    /// <summary>
    /// A point on the image, in the image's own coordinates (as ImageState gives them for a point
    /// on the screen); the default one stands for no point.
    /// </summary>
    public readonly record struct ImagePoint(double X, double Y)
    {
        public static ImagePoint Empty => default;

        public bool IsEmpty => this == Empty;

        public Point ToPoint() => new Point(X, Y);

        public static implicit operator ImagePoint(Point point) => new ImagePoint(point.X, point.Y);

        public static implicit operator Point(ImagePoint point) => new Point(point.X, point.Y);
    }
}
