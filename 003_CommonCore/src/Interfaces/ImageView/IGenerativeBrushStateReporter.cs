namespace Common.Core.Interfaces.ImageView
{
    /// <summary>
    /// Tells when the generative tools' brush comes onto the image and leaves it.
    /// </summary>
    public interface IGenerativeBrushStateReporter : IBaseBrushStateReporter
    {
    }
}
