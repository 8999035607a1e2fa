namespace Luminar.DAM.Core.Enums
{
    /// <summary>
    /// The preview sizes that are made, cached and asked for.
    /// </summary>
    public enum PreviewSizeEnum
    {
        DEFAULT,
        Small,
        Large,
        Preview,
        PreviewHD,
        Preview250,
        Preview_120,
        Size120,
        Size300,
        PREVIEW_SIZE_150_SINGLE_IMAGE,
        PerforomanceShadowSize,
        ExtensionSidePanelPreviewMedium,
        SizeImportNodePreview,
        SizeImportSmallPreview,
        SizeImportThumbnail
    }
}
