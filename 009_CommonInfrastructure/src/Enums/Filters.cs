/*
 * Gives each filter, effect, adjustment layer and edit-panel tool a fixed integer id. Ids 1 to 132
 * are each given to exactly one member. The members from DevelopFilter to LUT add second names for
 * ids already in use (DEVELOP, DodgeBurn, LensCorrection, SunLightRaysEffect, LUTMappingEffect).
 * Those names compare equal to the member they copy, so turning such a value into a string yields
 * only one of its names.
 */
namespace Common.Infrastructure.Enums
{
    /// <summary>
    /// All supported effects with unique id
    /// </summary>
    public enum Filters
    {
        /// <summary>
        /// Numbering starts at 1, so 0, the default value of a Filters field, names no filter.
        /// Every value is written out, so a new member needs a number no other member uses.
        /// </summary>
        AdjustableGradient = 1,
        AdvancedContrast = 2,
        BiColorToning = 3,
        BrightnessContrast = 4,
        BWConversion = 5,
        ChannelMixer = 6,
        Clarity = 7,
        ColorFilter = 8,
        ColorBalance = 9,
        ColorContrast = 10,
        ColorTemperature = 11,
        CrossProcessing = 12,
        Curves = 13,
        DenoiseColor = 14,
        DenoiseCoarse = 15,
        DenoiseDetails = 16,
        Denoise = 17,
        DenoiseStructure = 18,
        DEVELOP = 19,
        Dehaze = 20,
        DetailsEnhancer = 21,
        Dramatic = 22,
        Exposure = 23,
        Fog = 24,
        FoliageEnhancer = 25,
        GoldenHour = 26,
        Grain = 27,
        HighKey = 28,
        HighlightsShadows = 29,
        HSL = 30,
        ImageRadiance = 31,
        Microstructure = 32,
        OrtonEffect = 33,
        PhotoFilter = 34,
        PolarizingFilter = 35,
        RemoveColorCast = 36,
        SaturationVibrance = 37,
        Sharpening = 38,
        SoftFocus = 39,
        SoftGlow = 40,
        SplitColorWarmth = 41,
        SplitToning = 42,
        Structure = 43,
        TextureOverlay = 44,
        Tone = 45,
        TopBottomLighting = 46,
        Vignette = 47,
        DynamicContrast = 48,
        HistogramEqualization = 49,
        HDRToneMapping = 50,
        HDRToneLayer = 51,
        HDRColor = 52,
        HMSFilter = 53,
        NoiselessEffect = 54,
        QuickDenoise = 55,
        SmoothArea = 56,
        StructureLayer = 57,
        StructureNew = 58,
        Details = 59,
        DodgeBurn = 60,
        DenoiseLaplacian = 61,
        HDRStructureLayer = 62,
        HDRDetails = 63,
        LensCorrection = 64,
        LensVignette = 65,

        /// <summary>
        /// Adjustment layer kinds take 66 to 79, continuing right after LensVignette = 65.
        /// </summary>
        DevelopAdjustmentLayer = 66,
        HDRBasicFirstAdjustmentLayer = 67,
        HDRBasicAdjustmentLayer = 68,
        DodgeBurnOverlayLayer = 69,
        DodgeBurnWhiteLayer = 70,
        DodgeBurnBlackLayer = 71,
        ExposureEffectAdjustmentLayer = 72,
        ContrastAdjustmentLayer = 73,
        ClarityAdjustmentLayer = 74,
        DynBrightnessEffectHDRAdjustmentLayer = 75,
        HighlightsEffectHDRAdjustmentLayer = 76,
        BlackWhiteEffectAdjustmentLayer = 77,
        ClarityNewAdjustmentLayer = 78,
        BrillianceWarmthEffect = 79,

        /// <summary>
        /// Sub-layer kinds take 80 to 84.
        /// </summary>
        DevelopAdjustmentSubLayer = 80,
        BlacksWhitesEffectSubLayer = 81,
        ClarityLayerSubLayer = 82,
        RawDevelopAdjustmentSubLayer = 83,
        LensCorrectionAdjustmentSubLayer = 84,

        /// <summary>
        /// Effects and the sky enhancer layer take 85 to 90, the highest id before the second
        /// names.
        /// </summary>
        LUTMappingEffect = 85,
        HueShiftEffect = 86,
        SunLightRaysEffect = 87,
        FadeEffect = 88,
        BlacksWhitesEffect = 89,
        SkyEnhancerAdjustmentLayer = 90,

        /// <summary>
        /// Filters as the editor core names them: the same filters under their other names, then
        /// the core's own filters from id 91 on.
        /// </summary>
        DevelopFilter = DEVELOP,
        /// <summary>
        /// Develop, like DevelopFilter, is another name for 19, so Filters.Develop ==
        /// Filters.DEVELOP is true. A switch cannot have case labels for both.
        /// </summary>
        Develop = DEVELOP,
        DodgeAndBurn = DodgeBurn,
        FilterDodgeBurn = DodgeBurn,
        FilterLensCorrection = LensCorrection,
        SunLightRays = SunLightRaysEffect,
        FilterSunLightRays = SunLightRaysEffect,
        LUT = LUTMappingEffect,
        /// <summary>
        /// The core's own filters continue at 91, one past SkyEnhancerAdjustmentLayer = 90, so none
        /// of them shares a value with a member above.
        /// </summary>
        AdjustmentLayerDevelopLayerType = 91,
        AdjustmentLayerType = 92,
        DCP = 93,
        DevelopFilterForTextures = 94,
        FilterBlackPixels = 95,
        FilterDodgeBurnPixels = 96,
        FilterSelectiveColorCorrection = 97,
        FilterSmartSharpen = 98,
        FilterWhitePixels = 99,
        ImageOverlay = 100,
        NeuralNetwork = 101,
        RetouchLayer = 102,
        TechFilters = 103,
        TemperatureAndTintFilter = 104,

        /// <summary>
        /// The edit panel's tools under their tool kind's names (FilterType), which the filters
        /// factory reads back from a filter's kind.
        /// </summary>
        RAW = 105,
        /// <summary>
        /// The tool ids run on without a gap from RAW = 105, after TemperatureAndTintFilter = 104,
        /// up to Color = 132.
        /// </summary>
        LensCorrections = 106,
        AIStyles = 107,
        ClassicOverlay = 108,
        ReplaceSky = 109,
        LookupMapping = 110,
        SunRays = 111,
        BeautyEnhancerNatural = 112,
        BeautyEnhancerControlled = 113,
        BeautyEnhancerIntense = 114,
        SkinEnhancer = 115,
        SkinEnhancer2 = 116,
        BodySlim = 117,
        Bokeh = 118,
        DenoiseAIFilter = 119,
        DeblurAIFilter = 120,
        MagicLight = 121,
        GaussianBlur = 122,
        AIFaceDepth = 123,
        NeonGlowNew = 124,
        WaterColor = 125,
        TwilightEnhancer = 126,
        ColorTransfer = 127,
        LightDepth = 128,
        BokehNew = 129,
        FeatheringBrush = 130,
        ParagonCloneStamp = 131,
        Color = 132,
    }
}
