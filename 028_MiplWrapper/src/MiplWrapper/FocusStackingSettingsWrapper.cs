namespace MiplWrapper
{
    /// <summary>
    /// How shots focused at different distances are stacked into one sharp image.
    /// </summary>
    public class FocusStackingSettingsWrapper
    {
        public bool Alignment { get; set; }
        public int AlignmentReferenceImageIndex { get; set; }
        public bool Cancel { get; set; }
        public bool ChromaticAberrations { get; set; }
        public bool Deghost { get; set; }
        public int DeghostAmount { get; set; }
        public int DeghostReferenceImageIndex { get; set; }
        public bool LensCorrection { get; set; }
    }
}
