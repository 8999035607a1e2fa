namespace MiplWrapper
{
    /// <summary>
    /// Reads an image file's EXIF data through the engine; MiplExifReader implements it.
    /// </summary>
    public interface IMiplExifReader
    {
    }
}
