using Common.ImageProcessing.Primitives;

namespace ImageProcessing
{
    /// <summary>
    /// What the engine gives for an export: the rendered image (none when the render failed), the
    /// render's status and its performance log.
    /// </summary>
    public class ExportImageInfo : IExportImageInfo
    {
        private readonly ICommonImageInfo _image;
        private readonly WrapRenderResultStatusEnum _status;
        private readonly string _performanceLog;

        public ExportImageInfo(ICommonImageInfo image, WrapRenderResultStatusEnum status, string performanceLog)
        {
            _image = image;
            _status = status;
            _performanceLog = performanceLog;
        }

        public WrapRenderResultStatusEnum GetRenderResultStatus() => _status;

        public ICommonImageInfo GetExportedImage() => _image;

        public string GetPerformanceLog() => _performanceLog;
    }
}
