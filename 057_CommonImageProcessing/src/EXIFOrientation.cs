namespace Common.ImageProcessing
{
    /// <summary>
    /// An image's orientation as the EXIF orientation tag numbers it.
    /// </summary>
    public enum EXIFOrientation
    {
        /// <summary>
        /// Upright: the image is shown as it is stored.
        /// </summary>
        Orientation1 = 1
    }
}
