namespace Common.Settings.FeaturesDiscoverability
{
    /// <summary>
    /// The features that show a "new" badge until first opened. A tool's feature is its original
    /// name without spaces followed by "Filter".
    /// </summary>
    public enum DiscoverableFeatures
    {
        Undefined,
        MaskingIndicator,
        BackgroundRemoval,
        ColorMasking,
        Extensions_HdrMerge,
        FocusStacking,
        PhotoRestoration,
        Stitch,
        UpscalePanel
    }
}
