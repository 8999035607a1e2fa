namespace MiplWrapper
{
    /// <summary>
    /// The engine's image orientations, numbered as the EXIF orientation tag. Default0 (also None)
    /// means no orientation was given; Undefined marks a stored value the engine does not know.
    /// </summary>
    public enum ImageOrientationEnum
    {
        Undefined = -1,
        Default0 = 0,
        None = Default0,
        ImageOrientation0 = Default0,
        kMiplImageOrientationNormal = 1,
        kMiplImageOrientationNormalFlipX = 2,
        kMiplImageOrientationNormalFlipXY = 3,
        kMiplImageOrientationNormalFlipY = 4,
        kMiplImageOrientationRotate90Flip = 5,
        kMiplImageOrientationRotate90 = 6,
        kMiplImageOrientationRotate270Flip = 7,
        kMiplImageOrientationRotate270 = 8,

        // The EXIF tag's own names.
        Regular = kMiplImageOrientationNormal,
        FlipHorizontal = kMiplImageOrientationNormalFlipX,
        Rotate180 = kMiplImageOrientationNormalFlipXY,
        FlipTransverseRotate90 = kMiplImageOrientationNormalFlipY,
        Transpose = kMiplImageOrientationRotate90Flip,
        Rotate90 = kMiplImageOrientationRotate90,
        Transverse = kMiplImageOrientationRotate270Flip,
        Rotate270 = kMiplImageOrientationRotate270
    }
}
