// Stand-in for the cloud service client (Common.Web.Cloud), whose server is not to be had here.

namespace Common.Web.Cloud.DataModels
{
    /// <summary>
    /// The body of an album request.
    /// </summary>
    public class AlbumRequestWrapper
    {
        public AlbumRequest Album { get; set; }
    }
}
