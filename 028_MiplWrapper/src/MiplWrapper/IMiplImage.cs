namespace MiplWrapper
{
    /// <summary>
    /// An image read by the engine; MiplImage implements it.
    /// </summary>
    public interface IMiplImage
    {
    }
}
