using System.Windows;
using Common.ImageProcessing.Primitives;

namespace Common.Core.Extensions
{
    /// <summary>
    /// Points and offsets between WPF and the engine's primitives (a point of doubles is an Offset).
    /// </summary>
    public static class PointExtensions
    {
        public static Offset ToDoublePoint(this Point point) => new Offset(point.X, point.Y);

        public static Point ToWindowsPoint(this Offset point) => new Point(point.X, point.Y);

        public static Offset ToOffset(this Vector vector) => new Offset(vector.X, vector.Y);

        public static Vector ToVector(this Offset offset) => new Vector(offset.X, offset.Y);
    }
}
