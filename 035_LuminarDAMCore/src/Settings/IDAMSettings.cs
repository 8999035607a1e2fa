using System;
using Common.Infrastructure.Enums;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Infrastructure.DataModels;
using Luminar.DAM.Infrastructure.Enums;

namespace Luminar.DAM.Core.Settings
{
    /// <summary>
    /// The catalog settings the program reads and changes; each change is kept at once.
    /// </summary>
    public interface IDAMSettings
    {
        string LastCatalogPath { get; set; }

        /// <summary>
        /// The last catalogue of this computer opened (not a cloud one).
        /// </summary>
        string LocalCatalogPath { get; set; }

        /// <summary>
        /// How many threads make previews; 0 or less chooses by the processors.
        /// </summary>
        int PreviewQueueThreadsCount { get; set; }

        /// <summary>
        /// The catalogues opened, the last first.
        /// </summary>
        System.Collections.Generic.IReadOnlyList<string> CatalogsHistory { get; }

        void SaveCatalogsHistory(System.Collections.Generic.IEnumerable<string> catalogsHistory);

        /// <summary>
        /// Whether the catalogue's images are indexed for the smart search.
        /// </summary>
        bool SmartSearchEnabled { get; set; }

        /// <summary>
        /// How many images a smart search finds at most, and how far from the prompt they may be.
        /// </summary>
        int MaxResults { get; }

        float MaxDistance { get; }

        string SelectedNodeId { get; set; }

        string SelectedDocumentGuid { get; set; }

        /// <summary>
        /// The version (major.minor) whose new-version onboarding the user has finished.
        /// </summary>
        string VersionOnboardingCompleted { get; set; }

        bool IsHistogramVisible { get; set; }

        ViewModesEnum SelectedViewMode { get; set; }

        NavigationToViewRightPanelEnum SelectedRightPanelView { get; set; }

        NavigationToViewLeftPanelEnum SelectedLeftPanelView { get; set; }

        PreferredItemHeightEnum SelectedGalleryItemHeight { get; set; }

        PreferredItemViewTypeEnum SelectedGalleryItemViewType { get; set; }

        int LaunchNumber { get; set; }

        int LaunchNumberAfterOverdueShowed { get; set; }

        bool IsFirstLaunch { get; set; }

        DateTime FirstLaunchDate { get; set; }

        bool ShowWelcomeNotification { get; set; }

        bool ShowSystemNotification { get; set; }

        bool UseDynamicBackground { get; set; }

        /// <summary>
        /// The user chose not to be told again that the display drivers need updating.
        /// </summary>
        bool IsNeverCheckDrivers { get; set; }

        /// <summary>
        /// The frameworks that the last start-up analytics reported.
        /// </summary>
        System.Collections.Generic.List<Common.ImageProcessing.Primitives.FrameworkVersion> FrameworkVersions { get; set; }

        /// <summary>
        /// Reads the settings file again.
        /// </summary>
        void Load();

        /// <summary>
        /// Whether the settings were ever written.
        /// </summary>
        bool IsSurveySkipped { get; set; }

        /// <summary>
        /// Whether edits and exports with locked paid tools go on without them, unasked.
        /// </summary>
        bool AlwaysApplyWithoutProOnEdit { get; set; }
        bool AlwaysApplyWithoutProOnExport { get; set; }
        bool AlwaysApplyWithoutProFeatureOnExport { get; set; }
        bool AlwaysApplyWithoutProOnPreset { get; set; }

        /// <summary>
        /// Whether the panorama's projection step has played its one-time animation.
        /// </summary>
        bool IsPanoramaAnimationShowed { get; set; }
        /// <summary>
        /// Whether the HDR merge and focus stacking panels still play their one-time animation.
        /// </summary>
        bool IsHdrMergeAnimationNeeded { get; set; }
        /// <summary>
        /// Whether the cloud popup's banner for the mobile app was closed.
        /// </summary>
        bool IsMobileToDesktopBannerShowed { get; set; }

        /// <summary>
        /// Whether a thumbnail shows that its preview is being updated.
        /// </summary>
        bool GalleryPreviewAnimationEnabled { get; set; }
        /// <summary>
        /// Whether the library panel's referral banner was closed.
        /// </summary>
        bool IsReferralBannerClosed { get; set; }
        /// <summary>
        /// Whether the smart search's notification was seen.
        /// </summary>
        bool IsNotificationSeen { get; set; }
        /// <summary>
        /// Whether the node shown last was the cloud catalogue's.
        /// </summary>
        bool IsLastNodeCloud { get; set; }
        /// <summary>
        /// Whether the library panel's freemium upgrade banner was closed.
        /// </summary>
        bool IsNewFreemiumUpgradeClosed { get; set; }
        /// <summary>
        /// The version of the library panel's upgrade banner that was last closed (0: none).
        /// </summary>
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
        /// How folders and albums are sorted, for each kind of node list.
        /// </summary>
        SerializableDictionary<SortSettingType, NodeSortSettingsDataModel> FolderNodesSortSettings { get; }

        void SaveNodeSortSettings(SortSettingType type, NodeSortSettingsDataModel sortSettings);

        /// <summary>
        /// How each node's images are sorted, by the node's extended id.
        /// </summary>
        SerializableDictionary<string, SortSettingsDataModel> ImagesSortSettings { get; }

        void SaveImagesSortSettings(string extendedId, SortSettingsDataModel sortSettings);

        bool IsExist();
    }
}
