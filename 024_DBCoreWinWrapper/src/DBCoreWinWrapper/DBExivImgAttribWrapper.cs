namespace DBCoreWinWrapper
{
    /// <summary>
    /// The camera and shot attributes read from an image's metadata and kept with it in the catalogue.
    /// </summary>
    public class DBExivImgAttribWrapper
    {
        public float IsoSpeed { get; set; }

        public float ShutterSpeed { get; set; }

        public float Aperture { get; set; }

        public float FocalLength { get; set; }

        /// <summary>
        /// The lens's shortest and longest focal lengths (equal for a prime lens); 0 when unknown.
        /// </summary>
        public float MinFocalLength { get; set; }

        public float MaxFocalLength { get; set; }

        public float EV { get; set; }

        public int WhiteBalance { get; set; }

        public int MeteringMode { get; set; }

        public string CameraName { get; set; }

        public string CameraModel { get; set; }

        public string LensMaker { get; set; }

        public string LensPrettyName { get; set; }

        /// <summary>
        /// When the image was taken, in Unix seconds; 0 when unknown.
        /// </summary>
        public long DateTime { get; set; }

        public float Rating { get; set; }

        public bool IsRaw { get; set; }

        /// <summary>
        /// Whether the full metadata was read, not only the short set read on import.
        /// </summary>
        public bool IsFullFilled { get; set; }

        /// <summary>
        /// A video's length in seconds; -1 while it is not known.
        /// </summary>
        public float Duration { get; set; } = -1f;
    }
}
