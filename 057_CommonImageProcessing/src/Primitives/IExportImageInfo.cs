namespace Common.ImageProcessing.Primitives;

public interface IExportImageInfo
{
    /// <summary>
    /// Check the status before using the image, which may be null.
    /// </summary>
    WrapRenderResultStatusEnum GetRenderResultStatus();

    ICommonImageInfo? GetExportedImage();

    /// <summary>
    /// Gathers the performance log of the image
    /// </summary>
    /// <returns>The performance log</returns>
    string GetPerformanceLog();
}
