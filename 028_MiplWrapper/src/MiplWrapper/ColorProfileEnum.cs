namespace MiplWrapper
{
    /// <summary>
    /// Colour profile an image is exported with.
    /// </summary>
    public enum ColorProfileEnum
    {
    }
}
