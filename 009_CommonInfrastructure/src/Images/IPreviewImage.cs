namespace Common.Infrastructure.Images
{
    /// <summary>
    /// The preview of an image.
    /// </summary>
    public interface IPreviewImage
    {
    }
}
