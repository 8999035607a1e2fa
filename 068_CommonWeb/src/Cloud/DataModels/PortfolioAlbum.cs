using System;

namespace Common.Web.Cloud.DataModels
{
    /// <summary>
    /// One of the user's web gallery albums, as the portfolio service describes it.
    /// </summary>
    public class PortfolioAlbum
    {
        public string AlbumId { get; set; }

        public string Name { get; set; }

        public int ImagesCount { get; set; }

        /// <summary> The album's publishing status, "published" once its web page is out. </summary>
        public string Status { get; set; } = string.Empty;

        public DateTimeOffset CreateAt { get; set; }
    }
}
