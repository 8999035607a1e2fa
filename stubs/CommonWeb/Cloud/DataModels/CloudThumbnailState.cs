// Stand-in for the cloud service client (Common.Web.Cloud), whose server is not to be had here.
namespace Common.Web.Cloud.DataModels
{
    /// <summary>
    /// Which thumbnail of an image: of the original or of its edit.
    /// </summary>
    public enum CloudThumbnailState
    {
        Original,
        Edited,
    }
}
