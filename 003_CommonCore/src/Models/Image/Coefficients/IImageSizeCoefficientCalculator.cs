namespace Common.Core.Models.Image.Coefficients
{
    /// <summary>
    /// The scale between the image's size and its preview's.
    /// </summary>
    public interface IImageSizeCoefficientCalculator
    {
    }
}
