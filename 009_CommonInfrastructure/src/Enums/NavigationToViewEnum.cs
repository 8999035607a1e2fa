namespace Common.Infrastructure.Enums
{
    public enum NavigationToViewEnum
    {
        /// <summary>
        /// None is 0, so an uninitialized value navigates nowhere.
        /// </summary>
        None = 0,
        Tutorial,
        Login,
        LoadImage,

        /// <summary>
        /// Implicit numbering runs on across groups; inserting a member shifts every later value.
        /// </summary>
        Move,
        Brush,
        GradientMask,
        RadialMask,
        Transform,
        Clone,
        Erase,
        Denoise,
        Crop,
        LuminosityMask,
        HDRSelectDialog,
        DodgeBurn,
        SunRays,

        SetOrientation,
        Gallery,
        Picker,
        Preview,
        PlaceCenter,

        /// <summary>
        /// Views as the editor core names them.
        /// </summary>
        Filter,
        Filters,
        Layers,
        Info,
        Preset,
        Lensing,
        Perspective,
        Warp,
        RetineXLayer,
        WorkspacesList,
        WorkspaceBasic,
        WorkspaceAdvance,
        SaveWorkspace,
        RenameWorkspace,
        EditWorkspace,
        ApplyWorkspace,
        Local,
        Geometric,
        RecordedAction,
        Histogram,
        Others,
        RetouchMain,

        /// <summary>
        /// The editor's modules as the looks panel names them.
        /// </summary>
        EditorCrop,
        EditorHistogram,
        EditorAdjustmentMasks,
        CurrentView,
        ViewImageLuminar,
        GLImageViewer,
        Home,

        /// <summary>
        /// The editor's modules, in which batch processing is not offered.
        /// </summary>
        ImageAdjustmentModule,
        RawDevelopModule,
        ExportModule,
        ColorGradingModule,
        SlideShowModule,
        FilmModule,

        /// <summary>
        /// The full-screen window over the editor, and the editor it returns to.
        /// </summary>
        FullScreenRenderView,
        ImageEditor,

        /// <summary>
        /// The editor's view of one image.
        /// </summary>
        Loupe,

        /// <summary>
        /// The mask tools' views.
        /// </summary>
        MaskActions,
        SmartObjectMaskingSettingsView,
        ColorSelection,

        /// <summary>
        /// The editor's screens as its menus name them. The menus rely on their order: Edit1
        /// through Portrait are the editing screens, Edit1 through SaveAndExport those where
        /// layers may be added; Watermarking lies outside both.
        /// </summary>
        Edit1,
        Edit2,
        Edit3,
        Edit4,
        Enhance,
        Portrait,
        Preloader,
        SaveAndExport,
        Watermarking,
        Topaz,
        Export,
        CustomPresets,
        Weclomescreen,
        Loading,

        /// <summary>
        /// The layers panel's modules: the adjustments and the red-eye and retouch masks.
        /// </summary>
        Correct,
        RedEyeMask,
        RetouchMask,

        /// <summary>
        /// The catalogue's export of the images queued for it.
        /// </summary>
        ExportImages,

        /// <summary>
        /// The catalogue's screens and those of the current version. The top bar reads two ranges
        /// of them: LibraryView through ToolView (the library side) and DevelopModule through
        /// EditView (the develop side).
        /// </summary>
        LibraryView,
        GalleryView,
        SingleImage,
        Library,
        ToolView,
        DevelopModule,
        Retouch,
        LayerResManage,
        EditView,
        Account,
        Management,
        BatchProcessing,
        Results,
        ViewAllImages,
        Onboarding,
        PhotoshopPluginView,
        QuickLaunchView,
        MakeSlideshowView,
        MakeSlideshowPlayer,
        ShelfView,
        MoveImagesView,
        ImportView,
        AddImagesView,
        FolderWatcher,
        OpenExternalFiles,
        WorkflowView,
        CropView,
        ManageView,
        MaxEditView,
        MaxEditPluginView,
        MaxEditRetouchView,
        MaxEditRetouchPluginView,
        MaxEditCompareView,
        MaxEditPresetsCompareView,
        MaxEditSlider,
        MaxEditPresetsView,
        EraserEditView,
        ErasingEditingView,
        PortraitEditingView,
        PortraitRelightEditView,
        SuspendingNodeLinkView,
        ExtensionsNodeWidgetView,
        WaitingView,
        ObjectEraser,
        GenerativeSwap,

        /// <summary>
        /// The tools panel's views and the modules its tools move to.
        /// </summary>
        Editor,
        Develop,
        Masking,
        FilterMasking,
        LocalAdjustmentMasking,
        MoveTexturePaint,
        EyedropperToolButton,
        DeblurAIButton,
        BottomGallery,

        /// <summary>
        /// The processing tip shown while a tool's long render runs, and its hiding.
        /// </summary>
        NavigateProcessingTip,
        NavigateHideTip,

        Catalog,
        VideoTutorials,
        SharePortfolio,
        Marketplace,
        InviteFriends,

        /// <summary>
        /// The tools' placements on the image (the blur's centre or band, the sky's horizon), the
        /// studio light's spots and the adjustments of a tool with its own mask tab.
        /// </summary>
        BlurFilter,
        BlurCenter,
        TiltShift,
        PlaceHorison,
        StudioLight,
        AdjustmentView,
        DAM,
        BeforeAfter,
        StyleContainer,
        LensCorrection,
        LocalAdjustments,
        Projects,
        Effects,
        Print,
        Web,
        Backup,
        Share,
        Texturize,
        MyPreset,

        /// <summary>
        /// The views the tutorial's hints open: the crop, a tool's controls, the gradient overlay, the editor.
        /// </summary>
        LocalCropView,
        InstrumentControlView,
        GradientOverlayContainerView,
        ImageEditorView,

        /// <summary>
        /// The previous version's catalogue and tool screens, in which its side panels are hidden.
        /// </summary>
        ImageBrowser,
        FiltersAppliedImageList,
        UserCatalog,
        RecentCatalog,
        PanoramaStitching,
        RemoveOutliner,
        MaskAI,
        FaceAI,
        AggregatedSmartFilters,
        Scan,
        SendToLightroom,
        DevelopPhoto,
        AiAdjustmentsView,
        ResetAll,
        // The mobile module: the images shared with the phone.
        LuminarMobile,
        // The modules in which the editor's zoom menu does not zoom.
        LUT,
        ApplySettings,
        Composition,
        History,
        HighPass,
        Crop_Leave_Confirmation,
        NoVideoPlaybackCapabilitiesView,
        // The licence messages module and the plug-in's grid and advanced modes.
        Messages,
        PluginGridMode,
        PluginAdvancedMode,

        /// <summary>
        /// The masking tabs' views: a tool with its mask, the masking and luminosity settings, the
        /// colour selection mask and the smart selection's settings.
        /// </summary>
        FilterWithMask,
        MaskingViewSettings,
        LuminosityViewSettings,
        ColorSelectionMask,
        ShowSmartObjectBrushMaskingSettings,
        ShowAiSmartSelectionMaskingSettings,
        RemoveBackground,
        // The print order module: the photos uploaded for printing, ordered on the print lab's page.
        // The modules the main content hides the bottom panel and the lost-file hints in.
        ProPresets,
        LuminarAi,
        ContentPaint,
        OrderPrint,
        // The top toolbar's states: no module yet, the single image opened from develop, and the
        // generative modules whose analytics it sends.
        Undefined,
        SingleImageCatalogFromDevelop,
        ReplaceSky,
        RelightAI,
        Harmonize,

        /// <summary>
        /// The same views under the editor core's other names; they come last, so that no later
        /// member takes their numbers.
        /// </summary>
        CloneAndStamp = Clone,
        FlipAndRotate = SetOrientation,
        Algorithms = Filters,
        RadialGradient = RadialMask,
        RadialSettingsView = RadialMask,
        PaintMask = Brush,
        Workspace = Filters,
        CloneNStampView = Clone,
        EraseView = Erase,
        TransformView = Transform,
        Luminosity = LuminosityMask,
        Sunrays = SunRays,
        FaceDepthFilterTab = StudioLight,
        SingleImageView = SingleImage,
        PickerView = Picker,
        Edit = Editor,
        MaskingView = Masking,
        DnBView = DodgeBurn,
        // The clone and stamp view: its brush takes the shortcuts' CnS commands.
        ColorAndSkinView = Clone,
        // The erase view: its brush takes the shortcuts' Erase commands.
        RetouchView = Erase,
        ToolSpaceView = ToolView,

        /// <summary>
        /// The catalogue's image list, as the empty states name it.
        /// </summary>
        ImageListDAM = Gallery,
        Presets = Preset,
        Slides = MakeSlideshowView,

        /// <summary>
        /// The two-image compare view and the overlays view, in which import is not offered.
        /// </summary>
        DualView = 281,
        Overlays = 282,

        // Views, tools and panels of the later editor, numbered on after Harmonize.
        AILooksView = 206,
        Abstract,
        Adjust,
        AdvSharpenView,
        AppSettings,
        AutoPanels,
        BackgroundRemovalOn,
        BodyView,
        BrowseMore,
        BrowseView,
        BrushMask,
        BrushMasking,
        CloneMask,
        // The clone and stamp tool's panel, the S key and the factory's clone view name one
        // module: the clone view's. Its brush's control keeps its own number.
        CloneStamp = Clone,
        CloneStampInstrument = Clone,
        CloneStampTool = CloneMask + 3,
        ColorMixerView,
        ConnectingToImageEditorView,
        ConnectingToSiblingEditorView,
        ContrastView,
        Create,
        CreativeProfilesView,
        CropImage,
        DXBrowser,
        DepthView,
        Details,
        DevelopBase,
        DevelopView,
        DevicesView,
        Dialog,
        Drama,
        DuoView,
        EditingAreaDocuments,
        EditorView,
        EraseTool,
        Essential,
        Explore,
        FillLightPresetsView,
        FilmView,
        FusionPack,
        GenErase,
        GlowView,
        Gradient,
        HDR,
        HelpNDialogWindow,
        ImageView,
        Lab,
        LayerBlendMode,
        LayerInstrument,
        LayerMaskingVisibility,
        LibraryViewLeft,
        License,
        LinearGradientMask,
        ManualView,
        MaskingSettings,
        MaskingTabs,
        Modify,
        MonochromeView,
        NaturePack,
        OnboardingView,
        PhotoGallery,
        PresetsView,
        Radial,
        Radiance,
        RawInfo,
        Recents,
        SharpenView,
        SingleImageEdit,
        SplitToningView,
        SuggestedTemplatesView,
        TemplatesView,
        ToolsAll,
        TrainedAiLooks,
        VignetteView,
        WBandShiftView,

        /// <summary>
        /// The generative tools' image controls: the erase and swap brush, the expand frame.
        /// </summary>
        GenAdd = 300,
        GenerativeXpand = 301,

        // The applied preset's step in the edits panel (056).
        PresetHistoryStep = 283,

        // The view that moves, scales and turns the current layer (056).
        ImageTransformation = 284,

        // The top toolbar's names of the generative erase and expand modules (056).
        GenerativeErase = GenErase,
        GenerativeExpand = GenerativeXpand,

        // The photo-out module, in which the top toolbar shows no processing animation (056).
        Photoout = 285,

        // The names the editor's view factory gives to the mask, tool and generative views (056).
        Color = ColorSelection,
        SmartObject = SmartObjectMaskingSettingsView,
        MaskingActions = MaskActions,
        PlaceBlurCenter = BlurCenter,
        MoveTexture = MoveTexturePaint,
        GenerativeEraseView = GenErase,
        GenerativeSwapView = GenerativeSwap,
        GenerativeExpandView = GenerativeXpand,
        Video = 302,
        Animation = 303,
        HorizonControl = 304,
        ImagePreview = 305,
        ExportGallery = 306,
        ExportOnlyVideo = 307,

        // The licence and sign-in messages the editor shows (056); the sign-in screen is Login, as
        // the top toolbar reads it.
        TrialInfo = 308,
        LoginRequest = Login,
        ChooseLicense = 310,
        SubscriptionOverdue = 311,
        PasswordNotification = 312,
    }
}
