namespace Common.Settings.Freemium
{
    /// <summary>
    /// The features that a free account may use a limited number of times.
    /// </summary>
    public enum FreemiumFeatures
    {
        None,
        SelectiveColor,
        Template,
        TemplatesThree,
        SkyReplacement,
        BackgroundRemoval,
        PhotoRestoration,
        GenerativeErase,
        GenerativeEraseTool,
        GenSwap,
        GenXpand,
        Swap,
        OutpaintPro,
        Upscale,
        Upscaling,
        FocusStacking,
        FocusStackingPluginUses,
        HDRMerge,
        HdrMerge_Batch,
        PanoramaRemaining,
        Stitch
    }
}
