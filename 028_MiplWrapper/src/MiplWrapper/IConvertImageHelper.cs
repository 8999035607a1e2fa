namespace MiplWrapper
{
    /// <summary>
    /// Converts engine images to bitmaps; ConvertImageHelper implements it.
    /// </summary>
    public interface IConvertImageHelper
    {
    }
}
