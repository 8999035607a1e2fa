namespace MiplWrapper
{
    /// <summary>
    /// A layer of the engine; the image and adjustment layers implement it.
    /// </summary>
    public interface IMiplBaseLayer
    {
    }
}
