/*
 * Carries a single setting, the sharpen type, as a plain read-write property.
 */
using Common.ImageProcessing.Primitives;

namespace Common.BatchProcessing.DataModels
{
    public class SharpenSettings
    {
        public SharpenTypes SharpenType { get; set; }
    }
}
