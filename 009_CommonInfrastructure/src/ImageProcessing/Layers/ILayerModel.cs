namespace Common.Infrastructure.ImageProcessing.Layers
{
    /// <summary>
    /// A layer of the image composer.
    /// </summary>
    public interface ILayerModel
    {
        string Id { get; }
    }
}
