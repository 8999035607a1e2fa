namespace Common.Sharing.DataModels
{
    /// <summary>
    /// The result of a share's upload, which the share models' UploadFinished event carries.
    /// </summary>
    public class UploadResultDataModel
    {
    }
}
