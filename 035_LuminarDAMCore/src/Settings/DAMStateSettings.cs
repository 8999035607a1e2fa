/*
 * Keeps the program's remembered state in one StateData object and moves it between memory and an
 * XML file. That state covers catalog paths, view choices, banner and tutorial flags, and sort
 * settings. The public constructor takes the file path from the paths provider. Load replaces
 * StateData with what XmlSerializer reads from that file, and Save writes the current StateData
 * back, creating the folder first. Every public property forwards to the current StateData, so
 * values set before a successful Load are replaced by the loaded ones, and nothing reaches disk
 * until Save. A subclass can instead deserialize its own record and hand it over through the
 * protected Load.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics.Loggers;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Infrastructure.DataModels;
using Luminar.DAM.Infrastructure.Enums;
using Luminar.DAM.Infrastructure.Interfaces;

namespace Luminar.DAM.Core.Settings
{
    /// <summary>
    /// The state settings file (XML) at the paths provider's state settings path.
    /// </summary>
    public class DAMStateSettings : IDAMStateSettings
    {
        /// <summary>
        /// Full path of the XML file. It is null on an instance made by the protected constructor,
        /// where IsExist then returns false because File.Exists gives false for null.
        /// </summary>
        protected readonly string _stateSettingsPath;
        /// <summary>
        /// Folder part of that path, taken once so Save can create the folder before writing.
        /// </summary>
        protected readonly string _stateSettingsDirectory;
        /// <summary>
        /// Starts as a fresh StateData, so every property has its initializer default even when no
        /// file is ever loaded (for example IsFirstLaunch true, AiAssistantWidth 400). Load and the
        /// protected Load swap in another object rather than changing this one.
        /// </summary>
        private StateData _data = new StateData();

        /// <summary>
        /// For the serializer of a product's state record.
        /// </summary>
        protected DAMStateSettings()
        {
        }

        /// <summary>
        /// Only reads the path here; the file is not touched until IsExist, Load or Save is called.
        /// </summary>
        public DAMStateSettings(IDAMPathsProvider pathsProvider)
        {
            _stateSettingsPath = pathsProvider.GetStateSettingsFilePath();
            // Path.GetDirectoryName drops the file name, so C:\Data\state.xml gives C:\Data.
            _stateSettingsDirectory = Path.GetDirectoryName(_stateSettingsPath);
        }

        /// <summary>
        /// Each property from here on reads and writes the member of the same name on the current
        /// StateData, so after a Load all of them report the loaded values at once. Collection
        /// properties hand out the live list or dictionary, so adding to one changes the state that
        /// Save writes.
        /// </summary>
        public string CatalogPath { get => _data.CatalogPath; set => _data.CatalogPath = value; }

        public string LocalCatalogPath { get => _data.LocalCatalogPath; set => _data.LocalCatalogPath = value; }

        public int PreviewQueueThreadsCount { get => _data.PreviewQueueThreadsCount; set => _data.PreviewQueueThreadsCount = value; }

        public bool SmartSearchEnabled { get => _data.SmartSearchEnabled; set => _data.SmartSearchEnabled = value; }

        public System.Collections.Generic.List<string> CatalogsHistory { get => _data.CatalogsHistory; set => _data.CatalogsHistory = value; }

        public string SelectedNodeId { get => _data.SelectedNodeId; set => _data.SelectedNodeId = value; }

        public string SelectedDocumentGuid { get => _data.SelectedDocumentGuid; set => _data.SelectedDocumentGuid = value; }

        public string VersionOnboardingCompleted { get => _data.VersionOnboardingCompleted; set => _data.VersionOnboardingCompleted = value; }

        public ViewModesEnum SelectedViewMode { get => _data.SelectedViewMode; set => _data.SelectedViewMode = value; }

        public NavigationToViewRightPanelEnum SelectedRightPanelView { get => _data.SelectedRightPanelView; set => _data.SelectedRightPanelView = value; }

        public NavigationToViewLeftPanelEnum SelectedLeftPanelView { get => _data.SelectedLeftPanelView; set => _data.SelectedLeftPanelView = value; }

        public PreferredItemHeightEnum SelectedGalleryItemHeight { get => _data.SelectedGalleryItemHeight; set => _data.SelectedGalleryItemHeight = value; }
        public PreferredItemViewTypeEnum SelectedGalleryItemViewType { get => _data.SelectedGalleryItemViewType; set => _data.SelectedGalleryItemViewType = value; }

        public int LaunchNumber { get => _data.LaunchNumber; set => _data.LaunchNumber = value; }

        public int LaunchNumberAfterOverdueShowed { get => _data.LaunchNumberAfterOverdueShowed; set => _data.LaunchNumberAfterOverdueShowed = value; }

        public int SelectedLibraryTabIndex { get => _data.SelectedLibraryTabIndex; set => _data.SelectedLibraryTabIndex = value; }

        public bool IsFirstLaunch { get => _data.IsFirstLaunch; set => _data.IsFirstLaunch = value; }

        public DateTime FirstLaunchDate { get => _data.FirstLaunchDate; set => _data.FirstLaunchDate = value; }

        public bool ShowWelcomeNotification { get => _data.ShowWelcomeNotification; set => _data.ShowWelcomeNotification = value; }

        public bool ShowSystemNotification { get => _data.ShowSystemNotification; set => _data.ShowSystemNotification = value; }
        public bool UseDynamicBackground { get => _data.UseDynamicBackground; set => _data.UseDynamicBackground = value; }
        public bool IsNeverCheckDrivers { get => _data.IsNeverCheckDrivers; set => _data.IsNeverCheckDrivers = value; }
        public System.Collections.Generic.List<string> FrameworkVersions { get => _data.FrameworkVersions; set => _data.FrameworkVersions = value; }

        public bool IsSurveySkipped { get => _data.IsSurveySkipped; set => _data.IsSurveySkipped = value; }
        public bool AlwaysApplyWithoutProOnEdit { get => _data.AlwaysApplyWithoutProOnEdit; set => _data.AlwaysApplyWithoutProOnEdit = value; }
        public bool AlwaysApplyWithoutProOnExport { get => _data.AlwaysApplyWithoutProOnExport; set => _data.AlwaysApplyWithoutProOnExport = value; }
        public bool AlwaysApplyWithoutProFeatureOnExport { get => _data.AlwaysApplyWithoutProFeatureOnExport; set => _data.AlwaysApplyWithoutProFeatureOnExport = value; }
        public bool AlwaysApplyWithoutProOnPreset { get => _data.AlwaysApplyWithoutProOnPreset; set => _data.AlwaysApplyWithoutProOnPreset = value; }
        public bool IsPanoramaAnimationShowed { get => _data.IsPanoramaAnimationShowed; set => _data.IsPanoramaAnimationShowed = value; }
        public bool IsHdrMergeAnimationNeeded { get => _data.IsHdrMergeAnimationNeeded; set => _data.IsHdrMergeAnimationNeeded = value; }
        public bool IsMobileToDesktopBannerShowed { get => _data.IsMobileToDesktopBannerShowed; set => _data.IsMobileToDesktopBannerShowed = value; }
        public bool GalleryPreviewAnimationEnabled { get => _data.GalleryPreviewAnimationEnabled; set => _data.GalleryPreviewAnimationEnabled = value; }
        public bool IsReferralBannerClosed { get => _data.IsReferralBannerClosed; set => _data.IsReferralBannerClosed = value; }
        public bool IsNotificationSeen { get => _data.IsNotificationSeen; set => _data.IsNotificationSeen = value; }
        public bool IsLastNodeCloud { get => _data.IsLastNodeCloud; set => _data.IsLastNodeCloud = value; }
        public bool IsNewFreemiumUpgradeClosed { get => _data.IsNewFreemiumUpgradeClosed; set => _data.IsNewFreemiumUpgradeClosed = value; }
        public int BannerVersion { get => _data.BannerVersion; set => _data.BannerVersion = value; }
        public bool IsFocusStackingAnimationNeeded { get => _data.IsFocusStackingAnimationNeeded; set => _data.IsFocusStackingAnimationNeeded = value; }
        public bool IsUpscaleAnimationNeeded { get => _data.IsUpscaleAnimationNeeded; set => _data.IsUpscaleAnimationNeeded = value; }
        public bool IsUpdateAvailable { get => _data.IsUpdateAvailable; set => _data.IsUpdateAvailable = value; }
        public bool IsPanoramaAnimationNeeded { get => _data.IsPanoramaAnimationNeeded; set => _data.IsPanoramaAnimationNeeded = value; }
        public bool AlwaysApplyWithoutProOnSyncAdjustment { get => _data.AlwaysApplyWithoutProOnSyncAdjustment; set => _data.AlwaysApplyWithoutProOnSyncAdjustment = value; }
        public bool AlwaysApplyWithoutProFeatureOnEdit { get => _data.AlwaysApplyWithoutProFeatureOnEdit; set => _data.AlwaysApplyWithoutProFeatureOnEdit = value; }
        public bool AlwaysApplyWithoutProFeatureOnPreset { get => _data.AlwaysApplyWithoutProFeatureOnPreset; set => _data.AlwaysApplyWithoutProFeatureOnPreset = value; }
        public bool AlwaysApplyWithoutProFeatureOnSyncAdjustment { get => _data.AlwaysApplyWithoutProFeatureOnSyncAdjustment; set => _data.AlwaysApplyWithoutProFeatureOnSyncAdjustment = value; }
        public double AiAssistantPositionLeft { get => _data.AiAssistantPositionLeft; set => _data.AiAssistantPositionLeft = value; }
        public double AiAssistantPositionTop { get => _data.AiAssistantPositionTop; set => _data.AiAssistantPositionTop = value; }
        public double AiAssistantWidth { get => _data.AiAssistantWidth; set => _data.AiAssistantWidth = value; }
        public double AiAssistantHeight { get => _data.AiAssistantHeight; set => _data.AiAssistantHeight = value; }
        public bool IsAssistantPopupSeen { get => _data.IsAssistantPopupSeen; set => _data.IsAssistantPopupSeen = value; }
        public bool IsAiAssistantButtonSeen { get => _data.IsAiAssistantButtonSeen; set => _data.IsAiAssistantButtonSeen = value; }

        public bool IsSurveyCompleted { get => _data.IsSurveyCompleted; set => _data.IsSurveyCompleted = value; }

        public bool IsHistogramVisible { get => _data.IsHistogramVisible; set => _data.IsHistogramVisible = value; }

        public SerializableDictionary<SortSettingType, NodeSortSettingsDataModel> FolderNodesSortSettings { get => _data.FolderNodesSortSettings; set => _data.FolderNodesSortSettings = value; }

        public SerializableDictionary<string, SortSettingsDataModel> ImagesSortSettings { get => _data.ImagesSortSettings; set => _data.ImagesSortSettings = value; }

        public SerializableDictionary<string, TutorialStateEnum> GuidedTutorialStates { get => _data.GuidedTutorialStates; set => _data.GuidedTutorialStates = value; }

        /// <summary>
        /// Unlike the other collections, this one has no initializer in StateData, so it is null
        /// until it is set or read from a file that contains it.
        /// </summary>
        public Luminar.DAM.Core.DataModels.GuidedTutorialFiltersDataModel GuidedTutorialFilters { get => _data.GuidedTutorialFilters; set => _data.GuidedTutorialFilters = value; }

        public bool IsExist()
        {
            return File.Exists(_stateSettingsPath);
        }

        public virtual bool Load()
        {
            // A missing file is not an error: Load reports false, and the current values stay in
            // place (on a first run, the StateData defaults).
            if (!IsExist())
            {
                return false;
            }

            try
            {
                // using var closes the stream when the method leaves, on both the return path and
                // the catch path.
                using var stream = File.OpenRead(_stateSettingsPath);
                // The cast result is assigned only after deserialization finishes, so a file that
                // fails to parse leaves the previous StateData untouched. XmlSerializer builds
                // StateData through its parameterless constructor, so elements missing from the
                // file keep their initializer values; for example, SmartSearchEnabled stays true.
                _data = (StateData)new XmlSerializer(typeof(StateData)).Deserialize(stream);
                return true;
            }
            catch (Exception ex)
            {
                // Any read or parse failure, such as a locked file or broken XML, is only logged
                // as a warning and turned into false, so callers go on with the values they
                // already had.
                Log.Warning($"Cannot read state settings {_stateSettingsPath}", ex);
                return false;
            }
        }

        public virtual void Save()
        {
            // Directory.CreateDirectory does nothing when the folder already exists, so it can run
            // on every save. Unlike in Load, exceptions are not caught here, so a failure to
            // create the folder or write the file reaches the caller.
            Directory.CreateDirectory(_stateSettingsDirectory);
            // File.Create truncates an existing file, so each save rewrites the whole state rather
            // than merging with what was on disk.
            using var stream = File.Create(_stateSettingsPath);
            new XmlSerializer(typeof(StateData)).Serialize(stream, _data);
        }

        /// <summary>
        /// What the file holds.
        /// </summary>
        /// <summary>
        /// Takes the values of a record that a product's own serializer read.
        /// </summary>
        protected void Load(DAMStateSettings record)
        {
            // A null record leaves the current values as they are.
            if (record != null)
            {
                // Takes the record's StateData object itself, not a copy. From here on both
                // instances share it, and a change made through either one shows in the other.
                _data = record._data;
            }
        }

        /// <summary>
        /// Plain public get/set properties, because XmlSerializer writes each one as an element of
        /// the file; the initializers give the values a fresh state starts with.
        /// </summary>
        public class StateData
        {
            public string CatalogPath { get; set; }
            public string LocalCatalogPath { get; set; }
            /// <summary>
            /// With no initializer this is 0 until it is set or loaded.
            /// </summary>
            public int PreviewQueueThreadsCount { get; set; }
            public bool SmartSearchEnabled { get; set; } = true;
            /// <summary>
            /// CatalogsHistory and FrameworkVersions start as empty lists, so a fresh state can be
            /// added to without a null check.
            /// </summary>
            public System.Collections.Generic.List<string> CatalogsHistory { get; set; } = new System.Collections.Generic.List<string>();
            public string SelectedNodeId { get; set; }
            public string SelectedDocumentGuid { get; set; }
            public string VersionOnboardingCompleted { get; set; }
            /// <summary>
            /// Enum properties with no initializer default to the member whose value is 0.
            /// </summary>
            public ViewModesEnum SelectedViewMode { get; set; }
            public NavigationToViewRightPanelEnum SelectedRightPanelView { get; set; }
            public NavigationToViewLeftPanelEnum SelectedLeftPanelView { get; set; }
            public PreferredItemHeightEnum SelectedGalleryItemHeight { get; set; }
            public PreferredItemViewTypeEnum SelectedGalleryItemViewType { get; set; }
            public int LaunchNumber { get; set; }
            public int LaunchNumberAfterOverdueShowed { get; set; }
            public int SelectedLibraryTabIndex { get; set; }
            public bool IsFirstLaunch { get; set; } = true;
            /// <summary>
            /// Defaults to DateTime.MinValue until it is set or loaded.
            /// </summary>
            public DateTime FirstLaunchDate { get; set; }
            public bool ShowWelcomeNotification { get; set; }
            public bool ShowSystemNotification { get; set; }
            public bool UseDynamicBackground { get; set; }
            public bool IsNeverCheckDrivers { get; set; }
            public System.Collections.Generic.List<string> FrameworkVersions { get; set; } = new System.Collections.Generic.List<string>();
            public bool IsSurveySkipped { get; set; }
            public bool AlwaysApplyWithoutProOnEdit { get; set; }
            public bool AlwaysApplyWithoutProOnExport { get; set; }
            public bool AlwaysApplyWithoutProFeatureOnExport { get; set; }
            public bool AlwaysApplyWithoutProOnPreset { get; set; }
            public bool AlwaysApplyWithoutProOnSyncAdjustment { get; set; }
            public bool AlwaysApplyWithoutProFeatureOnEdit { get; set; }
            public bool AlwaysApplyWithoutProFeatureOnPreset { get; set; }
            public bool AlwaysApplyWithoutProFeatureOnSyncAdjustment { get; set; }
            public bool IsSurveyCompleted { get; set; }
            public bool IsHistogramVisible { get; set; }
            public bool IsPanoramaAnimationShowed { get; set; }
            /// <summary>
            /// The flags initialized to true here start out true on a fresh state and when a loaded
            /// file lacks their element.
            /// </summary>
            public bool IsHdrMergeAnimationNeeded { get; set; } = true;
            public bool IsMobileToDesktopBannerShowed { get; set; }
            public bool GalleryPreviewAnimationEnabled { get; set; } = true;
            public bool IsReferralBannerClosed { get; set; }
            public bool IsNotificationSeen { get; set; }
            public bool IsLastNodeCloud { get; set; }
            public bool IsNewFreemiumUpgradeClosed { get; set; }
            public int BannerVersion { get; set; }
            public bool IsFocusStackingAnimationNeeded { get; set; } = true;
            public bool IsUpscaleAnimationNeeded { get; set; } = true;
            public bool IsPanoramaAnimationNeeded { get; set; } = true;
            public bool IsUpdateAvailable { get; set; }
            public double AiAssistantPositionLeft { get; set; }
            public double AiAssistantPositionTop { get; set; }
            /// <summary>
            /// The assistant's size starts at 400 by 600, while its position starts at 0, 0.
            /// </summary>
            public double AiAssistantWidth { get; set; } = 400;
            public double AiAssistantHeight { get; set; } = 600;
            public bool IsAssistantPopupSeen { get; set; }
            public bool IsAiAssistantButtonSeen { get; set; }
            public SerializableDictionary<SortSettingType, NodeSortSettingsDataModel> FolderNodesSortSettings { get; set; } = new SerializableDictionary<SortSettingType, NodeSortSettingsDataModel>();
            public SerializableDictionary<string, SortSettingsDataModel> ImagesSortSettings { get; set; } = new SerializableDictionary<string, SortSettingsDataModel>();
            public SerializableDictionary<string, TutorialStateEnum> GuidedTutorialStates { get; set; } = new SerializableDictionary<string, TutorialStateEnum>();
            public Luminar.DAM.Core.DataModels.GuidedTutorialFiltersDataModel GuidedTutorialFilters { get; set; }
        }
    }
}
