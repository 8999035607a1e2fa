/*
 * Plain settable data carrier whose public auto-properties have no checks, so each value is
 * exactly what the filler set, or zero or null when unset. Measurements are floats; only the pixel
 * Width and Height are ints.
 */
namespace MiplWrapper
{
    /// <summary>
    /// Shooting data the engine read from an image file.
    /// </summary>
    public class ExifDataWrapper
    {
        public float IsoSpeed { get; set; }
        public float ShutterSpeed { get; set; }
        public float FNumber { get; set; }
        public float FocalLength { get; set; }
        public float FocalLength35mm { get; set; }
        public float MinFocalLength { get; set; }
        public float MaxFocalLength { get; set; }
        public float MinShutter { get; set; }
        public float MaxShutter { get; set; }
        public string CameraName { get; set; }
        public string CameraModel { get; set; }
        public float Rating { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
