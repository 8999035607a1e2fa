using Common.ImageProcessing.Primitives;

namespace Common.Infrastructure.ImageProcessing
{
    /// <summary>
    /// The generative expand: the canvas grown to a crop, and its request.
    /// </summary>
    public interface IGenExpandProcessor : IGenerativeProcessor
    {
        void GenerateRequest(CropAdjustment cropAdjustment, IntSize inferenceSize, string prompt);
    }
}
