namespace MiplWrapper
{
    /// <summary>
    /// A mask made by the engine, such as a luminosity mask.
    /// </summary>
    public interface IMiplMaskImage
    {
    }
}
