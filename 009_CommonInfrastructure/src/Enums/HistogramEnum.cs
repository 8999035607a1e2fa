namespace Common.Infrastructure.Enums
{
    public enum HistogramEnum
    {
        /// <summary>
        /// The luminance histogram, shown first.
        /// </summary>
        Luma = 0,
        /// <summary>
        /// Channel values are single bits so they can be combined.
        /// </summary>
        HistogramTypeRed = 1,
        HistogramTypeGreen = 2,
        HistogramTypeBlue = 4,
        HistogramTypeGray = 8,
        /// <summary>
        /// 23 is Red|Green|Blue|Gray plus 16 (1+2+4+16), not the sum of the four channels, which
        /// would be 15.
        /// </summary>
        HistogramTypeMix = 23
    }
}
