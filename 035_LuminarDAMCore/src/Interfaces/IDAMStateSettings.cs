/*
 * Describes the settings object that carries view state between launches. It holds catalogue paths
 * and history, panel and gallery choices, launch counters, one-time banner, animation and
 * notification flags, tutorial progress, sort choices and the assistant window's geometry. Load
 * fills these properties from the file and Save writes them back, while IsExist tells whether
 * there is a file to load. Every member is a plain get/set pair, so no range or null rule is
 * enforced here.
 */
using System;
using Common.Infrastructure.Enums;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Infrastructure.DataModels;
using Luminar.DAM.Infrastructure.Enums;

namespace Luminar.DAM.Core.Interfaces
{
    /// <summary>
    /// The state the catalog view was left in, kept in the state settings file.
    /// </summary>
    public interface IDAMStateSettings
    {
        string CatalogPath { get; set; }

        string LocalCatalogPath { get; set; }

        int PreviewQueueThreadsCount { get; set; }

        bool SmartSearchEnabled { get; set; }

        System.Collections.Generic.List<string> CatalogsHistory { get; set; }

        string SelectedNodeId { get; set; }

        string SelectedDocumentGuid { get; set; }

        string VersionOnboardingCompleted { get; set; }

        bool IsHistogramVisible { get; set; }

        ViewModesEnum SelectedViewMode { get; set; }

        NavigationToViewRightPanelEnum SelectedRightPanelView { get; set; }

        NavigationToViewLeftPanelEnum SelectedLeftPanelView { get; set; }

        PreferredItemHeightEnum SelectedGalleryItemHeight { get; set; }

        PreferredItemViewTypeEnum SelectedGalleryItemViewType { get; set; }

        /// <summary>
        /// The launch counters are plain ints; raising them and saving is left to whoever uses the
        /// settings.
        /// </summary>
        int LaunchNumber { get; set; }

        int LaunchNumberAfterOverdueShowed { get; set; }

        int SelectedLibraryTabIndex { get; set; }

        bool IsFirstLaunch { get; set; }

        DateTime FirstLaunchDate { get; set; }

        bool ShowWelcomeNotification { get; set; }

        bool ShowSystemNotification { get; set; }

        bool UseDynamicBackground { get; set; }

        bool IsNeverCheckDrivers { get; set; }

        /// <summary>
        /// Each framework as name, version and category, tab-separated.
        /// </summary>
        System.Collections.Generic.List<string> FrameworkVersions { get; set; }

        bool IsSurveySkipped { get; set; }
        /// <summary>
        /// The AlwaysApplyWithoutPro flags come in two families, Pro and ProFeature, each with one
        /// flag for edit, export, preset and sync adjustment. A new place needs a flag in each
        /// family.
        /// </summary>
        bool AlwaysApplyWithoutProOnEdit { get; set; }
        bool AlwaysApplyWithoutProOnExport { get; set; }
        bool AlwaysApplyWithoutProFeatureOnExport { get; set; }
        bool AlwaysApplyWithoutProOnPreset { get; set; }
        bool IsPanoramaAnimationShowed { get; set; }
        bool IsHdrMergeAnimationNeeded { get; set; }
        bool IsMobileToDesktopBannerShowed { get; set; }

        bool GalleryPreviewAnimationEnabled { get; set; }
        bool IsReferralBannerClosed { get; set; }
        bool IsNotificationSeen { get; set; }
        bool IsLastNodeCloud { get; set; }
        bool IsNewFreemiumUpgradeClosed { get; set; }
        int BannerVersion { get; set; }
        bool IsFocusStackingAnimationNeeded { get; set; }
        bool IsUpscaleAnimationNeeded { get; set; }
        bool IsUpdateAvailable { get; set; }
        bool IsPanoramaAnimationNeeded { get; set; }
        bool AlwaysApplyWithoutProOnSyncAdjustment { get; set; }
        bool AlwaysApplyWithoutProFeatureOnEdit { get; set; }
        bool AlwaysApplyWithoutProFeatureOnPreset { get; set; }
        bool AlwaysApplyWithoutProFeatureOnSyncAdjustment { get; set; }

        bool IsSurveyCompleted { get; set; }

        /// <summary>
        /// The AI assistant's chat: where it stands, its size, and whether its popup and button were seen.
        /// </summary>
        double AiAssistantPositionLeft { get; set; }
        double AiAssistantPositionTop { get; set; }
        double AiAssistantWidth { get; set; }
        double AiAssistantHeight { get; set; }
        bool IsAssistantPopupSeen { get; set; }
        bool IsAiAssistantButtonSeen { get; set; }

        /// <summary>
        /// Folder node sort choices are keyed by SortSettingType, while image sort choices are
        /// keyed by a string.
        /// </summary>
        SerializableDictionary<SortSettingType, NodeSortSettingsDataModel> FolderNodesSortSettings { get; set; }

        SerializableDictionary<string, SortSettingsDataModel> ImagesSortSettings { get; set; }

        /// <summary>
        /// Tutorial progress is keyed by a string identifier, with one TutorialStateEnum per
        /// tutorial.
        /// </summary>
        SerializableDictionary<string, TutorialStateEnum> GuidedTutorialStates { get; set; }

        /// <summary>
        /// The filters chosen on the guided tutorials' page; null until one is chosen.
        /// </summary>
        Luminar.DAM.Core.DataModels.GuidedTutorialFiltersDataModel GuidedTutorialFilters { get; set; }

        /// <summary>
        /// Lets a caller tell a missing file apart from one that is there but that Load fails to
        /// read.
        /// </summary>
        bool IsExist();

        /// <summary>
        /// Reads the file; false when it is missing or can't be read.
        /// </summary>
        bool Load();

        /// <summary>
        /// Writes the current property values to the file.
        /// </summary>
        void Save();
    }
}
