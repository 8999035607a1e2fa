namespace Common.Core.Interfaces
{
    /// <summary>
    /// Flips and rotates a document's image; the program hands a document one.
    /// </summary>
    public interface IFlipRotateImageService
    {
        void RotateLeft(IImageDocument document);

        void RotateRight(IImageDocument document);

        void FlipHorizontal(IImageDocument document);

        void FlipVertical(IImageDocument document);

        void ResetFlipRotate(IImageDocument document);
    }
}
