namespace MiplWrapper
{
    /// <summary>
    /// Writes images to files through the engine.
    /// </summary>
    public class MiplImageWriter : IImageWriter
    {
    }
}
