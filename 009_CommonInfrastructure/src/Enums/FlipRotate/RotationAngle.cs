namespace Common.Infrastructure.Enums.FlipRotate
{
    public enum RotationAngle
    {
        /// <summary>
        /// Each value counts quarter turns, so degrees = value × 90, e.g. Rotate270 = 3 × 90.
        /// </summary>
        Rotate0 = 0,
        Rotate90 = 1,
        Rotate180 = 2,
        Rotate270 = 3,

        /// <summary>
        /// The same quarter turns under the names the editor core uses.
        /// </summary>
        None = Rotate0,
        Thermal_90 = Rotate90,
        Thermal_180 = Rotate180,
        Thermal_270 = Rotate270,
        Deg90 = Rotate90,
        Deg270 = Rotate270,
        Rotate90CW = Rotate90,
        Rotate90CCW = Rotate270
    }
}
