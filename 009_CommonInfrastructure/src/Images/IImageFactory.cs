namespace Common.Infrastructure.Images
{
    /// <summary>
    /// Makes image controls from encoded image bytes.
    /// </summary>
    public interface IImageFactory
    {
        LazyImageControl CreateLazyImage(byte[] bytes);
    }
}
