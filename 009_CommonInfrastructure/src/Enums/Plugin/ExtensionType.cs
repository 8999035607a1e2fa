namespace Common.Infrastructure.Enums.Plugin
{
    /// <summary>
    /// An extension of the program: a tool bought apart, or a plug-in host.
    /// </summary>
    public enum ExtensionType
    {
        None,
        BuiltIn,
        Extensions,
        Filters,
        ColorEfex,
        Focus,
        FocusStacking,
        Hdr,
        HdrMerge,
        Panorama,
        PanoramaStitching,
        Upscale,
        OpticalMetamorphosis,
        LightroomPlugin,
        PhotoshopPlugin,
        photoRestoration,
        // The name the upscale tool gives its kind.
        upscale = Upscale
    }
}
