// Stand-in for the cloud service client (Common.Web.Cloud), whose server is not to be had here.
namespace Common.Web.Cloud.DataModels
{
    /// <summary>
    /// The size of a thumbnail.
    /// </summary>
    public enum CloudThumbnailSize
    {
        Small,
        Large,
    }
}
