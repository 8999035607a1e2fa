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

        public DateTimeOffset CreateAt { get; set; }
    }
}
