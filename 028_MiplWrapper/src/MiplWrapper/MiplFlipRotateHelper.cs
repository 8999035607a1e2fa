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
    }
}
