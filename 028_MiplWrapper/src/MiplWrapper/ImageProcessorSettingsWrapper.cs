using System.Drawing;

namespace MiplWrapper
{
    /// <summary>
    /// What a render processes: the region of the source image, the size to render it at, the
    /// final rectangle, and the quality and crop switches.
    /// </summary>
    public class ImageProcessorSettingsWrapper
    {
        public Rectangle ProcessingROI { get; set; }
        public Size ProcessingSize { get; set; }
        public Rectangle FinalRect { get; set; }
        public bool IsApplyCrop { get; set; }
        public bool IsExportMode { get; set; }
        public bool IsLensCorrectionPreview { get; set; }
        public bool IsPreviewQuality { get; set; }
        public bool IsUseCache { get; set; }
    }
}
