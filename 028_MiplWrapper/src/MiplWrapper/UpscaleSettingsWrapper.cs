using Common.ImageProcessing.Primitives;

namespace MiplWrapper
{
    /// <summary>
    /// How an image is upscaled: the factor, the engine's model and face enhancement.
    /// </summary>
    public class UpscaleSettingsWrapper
    {
        public bool ChromaticAberrations { get; set; }
        public bool FaceEnhance { get; set; }
        public int Factor { get; set; }
        public bool LensCorrection { get; set; }
        public UpscaleType Type { get; set; }
    }
}
