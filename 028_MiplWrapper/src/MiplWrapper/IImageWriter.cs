namespace MiplWrapper
{
    /// <summary>
    /// Writes images to files through the engine; MiplImageWriter implements it.
    /// </summary>
    public interface IImageWriter
    {
    }
}
