/*
 * Plain bag of merge options with public setters and no validation. DeghostAmount and
 * DeghostReferenceImageIndex are not range-checked here, and unset options stay false or zero.
 */
namespace MiplWrapper
{
    /// <summary>
    /// How brackets are merged into one HDR image.
    /// </summary>
    public class HDRSettingWrapper
    {
        public bool Alignment { get; set; }
        public bool Cancel { get; set; }
        public bool ChromaticAberrations { get; set; }
        public bool Deghost { get; set; }
        public int DeghostAmount { get; set; }
        public int DeghostReferenceImageIndex { get; set; }
        public bool LensCorrection { get; set; }
        public bool Denoise { get; set; }
        public bool SingleImageHDR { get; set; }
    }
}
