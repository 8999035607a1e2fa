namespace MiplWrapper
{
    /// <summary>
    /// Reads the preview embedded in an image file through the engine; MiplPreviewReader implements it.
    /// </summary>
    public interface IPreviewReader
    {
    }
}
