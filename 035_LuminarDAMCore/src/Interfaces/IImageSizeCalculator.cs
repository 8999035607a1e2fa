namespace Luminar.DAM.Core.Interfaces
{
    /// <summary>
    /// Works out the sizes of an image's previews.
    /// </summary>
    public interface IImageSizeCalculator
    {
    }
}
