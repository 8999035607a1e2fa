namespace MiplWrapper
{
    /// <summary>
    /// Extra settings for the engine when it adds an image layer. No file sets any yet.
    /// </summary>
    public class AddLayerParameters
    {
    }
}
