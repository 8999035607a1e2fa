namespace MiplWrapper
{
    /// <summary>
    /// Reads the preview embedded in an image file through the engine.
    /// </summary>
    public class MiplPreviewReader : IPreviewReader
    {
    }
}
