namespace Common.Core.Interfaces
{
    /// <summary>
    /// Flips and rotates a document's image; the program hands a document one.
    /// </summary>
    public interface IFlipRotateImageService
    {
    }
}
