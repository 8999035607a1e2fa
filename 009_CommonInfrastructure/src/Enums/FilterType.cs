namespace Common.Infrastructure.Enums
{
    /// <summary>
    /// The kind of an editing tool. Members come in with the parts that name them.
    /// </summary>
    public enum FilterType
    {
        Unknown,
        Composite,
        LensCorrections,
        DenoiseAI,
        DeblurAI,
        AIMagicLighting,
        AIFaceDepth,
        NewNeonLights,
        ColorTransfer,
        DepthVolume,
        AIEnhanceAdjustmentLayer,
        AIStructureEffect,
        LandscapeEnhancer,
        VirtualFlashLight,
        AIFog,
        SunLightRaysAdjustmentLayer,
        AIBokeh,
        FaceEnhancer,
        SlimPeople,
        ColorEnhancerAdjustmentLayer,
        ProContrast,
        WaterAIEffect,
        BlueHourEffect,
        Crop,
        RAW,
        DenoiseAi,
        CustomLuts,

        // Names of the kind that is no tool: an identifier that names none.
        FTUnknown = Unknown,
        Error = Unknown,
    }
}
