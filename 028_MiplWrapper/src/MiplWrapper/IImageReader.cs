namespace MiplWrapper
{
    /// <summary>
    /// Opens image files; MiplImageReader implements it.
    /// </summary>
    public interface IImageReader
    {
    }
}
