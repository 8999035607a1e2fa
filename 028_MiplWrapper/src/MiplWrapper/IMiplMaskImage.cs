namespace MiplWrapper
{
    /// <summary>
    /// A mask made by the engine, such as a luminosity mask.
    /// </summary>
    public interface IMiplMaskImage
    {
        /// <summary>
        /// The mask packed as layouts keep it.
        /// </summary>
        System.Collections.Generic.List<byte> CompressMaskData();
    }
}
