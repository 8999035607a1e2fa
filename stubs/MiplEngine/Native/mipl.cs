// Stand-in for the native engine's types. Most are opaque: the wrapper only passes pointers to them;
// the composer, layers and images hold what the stand-in keeps.
#pragma warning disable CS8981

namespace mipl
{
    public struct BaseLayer { public bool Enabled; public int Level; public float Opacity; public float EffectAmount; public BlendModeType BlendMode; }
    public unsafe struct Image { public int Width; public int Height; public int LoadState; public byte* Pixels; }
    public struct ImageLoader { }
    public struct LuminositySettings { }
    public enum AIMaskingObject { None, Background, Foreground, Foreground1, Foreground2, Face, Glasses, Hair, Nails, Lips, Eyes }
    public struct AdjustmentLayer { public BaseLayer Base; }
    public struct Bgra32Pixels { }
    public enum BlendModeType { Normal, Darken, Multiply, ColorBurn, Lighten, Screen, Overlay, SoftLight, HardLight, Difference, Subtract, Hue, Color, Luminosity }
    public struct Blob { }
    public struct ColorProfile { }
    public struct Composer { public nint State; public long Reserved; }
    public enum ComposerBrushMode { BrushModeNormal, Erasing, Subtracting, Revealing }
    public enum ComposerProcessingMode { MiplComposerPreview, MiplComposerExport }
    public enum ComposerScaleMode { ScaleImage0, ScaleImage1, ScaleImage2, ScaleImage3, ScaleImage4, ScaleImage5, ScaleImage6, ScaleImage7, ScaleImage8, ScaleImage9, ScaleImage10, ScaleImage11 }
    public enum CompressionType { None, RLE, LZV }
    public struct CropDescription { }
    public struct DepthMapData { }
    public enum DrawingMode { BrushDrawing, EraserDrawing, SubtractingBrushDrawing }
    public enum EImageInpaintStatus { Unknown, Searching, Ready }
    public enum ExportFileType { JPG, JPEG, PNG, TIF, PSD, JP2, GIF, PDF, DNG }
    public enum FrameworkCategory { AIModel, Gpu }
    public struct GenRestorationProcessor { }
    public struct GenerativeProcessorBase
    {
        public struct OutState { }
        public struct RequestInput { }
    }
    public struct ImageDetectionPublicInterface { }
    public struct ImageLayer { public BaseLayer Base; }
    public struct ImageProvider { }
    public enum ImageReaderErrorCode { IR_OK, IR_FALSE, IR_FILE_NOT_EXIST, IR_NOT_SUPPORTED_FORMAT, IR_NOT_SUPPORTED_IMAGE_SIZE }
    public struct MaskDimensions { }
    public struct MaskImage { }
    public struct ModelRunConfig
    {
        public enum Framework { Auto, Cpu, Trt, Rocm }
    }
    public struct NoAlphaRender
    {
        public struct Data { }
    }
    public struct PresetInfo { }
    public struct RecordLayout { }
    public enum RefinementMode { None, RefinementAgainstCurrentEditedLayer, Both, RefinementAgainstClean }
    public struct RenderedData { }
    public enum RenderedDataResultStatus { Success, CancellationInProgress }
    public enum ResolutionUnits { DPI, DPC }
    public struct Rgb24Pixels { }
    public struct ScalarBlock { }
    public struct SearchableImage { }
    public struct SmartSearchProcessor { }
    public struct StateInfo { }
    public struct UpscaleAISettings
    {
        public enum UpscaleType { LocalUpscale, Leading4xUpscale }
    }
    public struct VectorEntry { }
    public struct VectorItem { }
    public enum WarpType { Perspective, Distort, Skew, Rotate, Scale, Flip, Cage, Pinch, Expand, Twist, Vortex, Reflect, Smile, Eye, LowerSag, UpperSag }
    public struct aah { }
    public struct ayn { }
    public struct bna { }
    public struct im { }
    public struct vj { }
}
