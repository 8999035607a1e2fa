// Stand-in for the cloud service client (Common.Web.Cloud), whose server is not to be had here.

namespace Common.Web.Cloud.DataModels
{
    /// <summary>
    /// One image to upload to a web gallery album, with what is shown of it there.
    /// </summary>
    public class PortfolioImagePresignRequest
    {
        public string CameraMake { get; set; }

        public string CameraModel { get; set; }

        public string DateTaken { get; set; }

        public string FileName { get; set; }

        public long FileSize { get; set; }

        public string MimeType { get; set; }

        public string LensModel { get; set; }

        public double? LocationLat { get; set; }

        public double? LocationLon { get; set; }

        public int Height { get; set; }

        public int Width { get; set; }

        public PortfolioImageExifAttributes Exif { get; set; }
    }

    /// <summary>
    /// The shooting data of an image uploaded to a web gallery album, as it is shown.
    /// </summary>
    public class PortfolioImageExifAttributes
    {
        public string Aperture { get; set; }

        public string ExposureValue { get; set; }

        public string FocalLength { get; set; }

        public string Iso { get; set; }

        public string ShutterSpeed { get; set; }

        public string WhiteBalance { get; set; }
    }
}
