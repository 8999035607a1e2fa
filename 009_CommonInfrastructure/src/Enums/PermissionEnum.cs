namespace Common.Infrastructure.Enums
{
    public enum PermissionEnum
    {
        /// <summary>
        /// Only LoadRAWImages is explicit; every later member takes its value from declared
        /// position, so inserting or reordering shifts all following values.
        /// </summary>
        LoadRAWImages = 0,
        Load32bitImages,
        LoadMore3ImgesToHDR,
        LoadDocument,
        SaveDocument,
        LightroomPlugin,
        PhotoshopPlugin,
        PhotoshopElementsPlugin,
        LuminosityMask,
        LinearGradientMask,
        RadialGradientMask,
        FeatherDensity,
        DodgeBurn,
        ChromaticAbberationReduction,
        Transform,
        LensCorrection,
        History,
        Layers,
        UserPresets,
        NorlaRioPresets,
        CaptainKimoPresets,
        SergeRamelliPresets,
        ExportNotOnlysRGB,
        ResizeOnExport,
        SharpenOnExport,
        BatchProcessing,
        ShowRightPanel,
        HidePresetsList,
        ToolsBesidesCrop,

        /// <summary>
        /// Added after ToolsBesidesCrop so earlier values keep their positions.
        /// </summary>
        LoadBracketsAsNewLayer,
        LoadHDRImageFormats,

        /// <summary>
        /// Permissions the editor core asks for.
        /// </summary>
        Base,
        HDR,
        OpenRaw,
        Premium,
        FilterLensCorrection,

        /// <summary>
        /// The batch permission under the name the batch dialog uses.
        /// </summary>
        FEATURE_BATCH = BatchProcessing,

        /// <summary>
        /// The export permissions under the names the export dialog uses.
        /// </summary>
        ImageExportColorSpaceChange = ExportNotOnlysRGB,
        ImageExportResize = ResizeOnExport,
        ImageExportSharpen = SharpenOnExport,

        /// <summary>
        /// Opening raw images handed over by a host plugin.
        /// </summary>
        PstlPluginPermission = FilterLensCorrection + 1,

        /// <summary>
        /// Workspaces of the user's own, and the import entries of the editor's open dialog.
        /// </summary>
        WorkspacesCustom,
        ShowImport,

        /// <summary>
        /// The filters, layers and masks commands of the editor's menus, and its save and export.
        /// </summary>
        ShowFilters,
        ShowSaveAndExport,
    }
}
