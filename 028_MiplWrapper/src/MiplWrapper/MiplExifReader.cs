namespace MiplWrapper
{
    /// <summary>
    /// Reads an image file's EXIF data through the engine.
    /// </summary>
    public class MiplExifReader : IMiplExifReader
    {
    }
}
