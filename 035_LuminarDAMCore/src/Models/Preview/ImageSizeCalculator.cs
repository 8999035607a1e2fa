using Luminar.DAM.Core.Interfaces;

namespace Luminar.DAM.Core.Models.Preview
{
    /// <summary>
    /// Works out the sizes of an image's previews.
    /// </summary>
    public class ImageSizeCalculator : IImageSizeCalculator
    {
    }
}
