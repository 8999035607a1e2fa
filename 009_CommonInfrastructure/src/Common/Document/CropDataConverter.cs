using System.Drawing;

namespace Common.Infrastructure.Common.Document
{
    /// <summary>
    /// Converts a crop between the editor and the document file. The document counts the angle
    /// the other way round and measures the crop rectangle from the bottom of the image.
    /// </summary>
    public static class CropDataConverter
    {
        public static double AngleConvertToDocument(double angle)
        {
            return -angle;
        }

        public static double AngleConvertFromDocument(double angle)
        {
            return -angle;
        }

        public static Point CropLocationToDocument(double angle, Point location, Size imageSize, Size cropSize)
        {
            return new Point(location.X, imageSize.Height - location.Y - cropSize.Height);
        }

        public static Point CropLocationFromDocument(double angle, Point location, Size imageSize, Size cropSize)
        {
            return new Point(location.X, imageSize.Height - location.Y - cropSize.Height);
        }

        public static Point GetCenterCrop(Size cropSize, Point location)
        {
            return new Point(location.X + cropSize.Width / 2, location.Y + cropSize.Height / 2);
        }
    }
}
