/*
 * Every property reads straight through to the injected state settings object. Every setter
 * assigns the value there and then calls Save, so each assignment is one save, even when the value
 * hasn't changed. Collections are handled differently: the catalog history and the sort
 * dictionaries are written through dedicated Save methods, and FrameworkVersions is converted to
 * and from tab-separated strings. MaxResults and MaxDistance are fixed values that are never
 * stored. The constructor loads the state before any member can be read.
 */
using System;
using System.Linq;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Enums;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Infrastructure.DataModels;
using Luminar.DAM.Infrastructure.Enums;

namespace Luminar.DAM.Core.Settings
{
    /// <summary>
    /// The program's catalog settings over the state settings file: read once, written on each
    /// change.
    /// </summary>
    public class DAMSettings : IDAMSettings
    {
        /// <summary>
        /// This is the only state the class has. It keeps no copies of its own, so callers always
        /// see whatever the state object returns.
        /// </summary>
        private readonly IDAMStateSettings _stateSettings;

        public DAMSettings(IDAMStateSettings stateSettings)
        {
            _stateSettings = stateSettings;
            // Loading happens here, before the instance is handed out, so getters read loaded
            // values from the very first call.
            _stateSettings.Load();
        }

        public string LastCatalogPath
        {
            get => _stateSettings.CatalogPath;
            // The value is assigned before Save, so the save includes it. If Save throws, the
            // value stays set in memory but unsaved. Every setter below follows the same pattern.
            set { _stateSettings.CatalogPath = value; _stateSettings.Save(); }
        }

        public string LocalCatalogPath
        {
            get => _stateSettings.LocalCatalogPath;
            set { _stateSettings.LocalCatalogPath = value; _stateSettings.Save(); }
        }

        /// <summary>
        /// Any int is stored as given. There is no range check here, so zero or negative counts
        /// reach the state object unchanged.
        /// </summary>
        public int PreviewQueueThreadsCount
        {
            get => _stateSettings.PreviewQueueThreadsCount;
            set { _stateSettings.PreviewQueueThreadsCount = value; _stateSettings.Save(); }
        }

        /// <summary>
        /// A read-only view of the stored list. Changes go through SaveCatalogsHistory, which is
        /// the path that saves.
        /// </summary>
        public System.Collections.Generic.IReadOnlyList<string> CatalogsHistory => _stateSettings.CatalogsHistory;

        public void SaveCatalogsHistory(System.Collections.Generic.IEnumerable<string> catalogsHistory)
        {
            // Copying into a new List enumerates the sequence once, right now. A lazy query, or a
            // list the caller changes later, therefore can't alter what was saved. A null argument
            // throws from the List constructor before anything is saved.
            _stateSettings.CatalogsHistory = new System.Collections.Generic.List<string>(catalogsHistory);
            _stateSettings.Save();
        }

        public bool SmartSearchEnabled
        {
            get => _stateSettings.SmartSearchEnabled;
            set { _stateSettings.SmartSearchEnabled = value; _stateSettings.Save(); }
        }

        /// <summary>
        /// These values have no setter and no storage. They are the same for every instance and
        /// never reach the settings file.
        /// </summary>
        public int MaxResults => 500;

        public float MaxDistance => 0.9f;

        /// <summary>
        /// Virtual, like the other selection and panel properties, so a subclass can redirect them.
        /// An override that skips the base setter also skips the save.
        /// </summary>
        public virtual string SelectedNodeId
        {
            get => _stateSettings.SelectedNodeId;
            set { _stateSettings.SelectedNodeId = value; _stateSettings.Save(); }
        }

        public virtual string SelectedDocumentGuid
        {
            get => _stateSettings.SelectedDocumentGuid;
            set { _stateSettings.SelectedDocumentGuid = value; _stateSettings.Save(); }
        }

        public string VersionOnboardingCompleted
        {
            get => _stateSettings.VersionOnboardingCompleted;
            set { _stateSettings.VersionOnboardingCompleted = value; _stateSettings.Save(); }
        }

        public bool IsHistogramVisible
        {
            get => _stateSettings.IsHistogramVisible;
            set { _stateSettings.IsHistogramVisible = value; _stateSettings.Save(); }
        }

        public virtual ViewModesEnum SelectedViewMode
        {
            get => _stateSettings.SelectedViewMode;
            set { _stateSettings.SelectedViewMode = value; _stateSettings.Save(); }
        }

        public virtual NavigationToViewRightPanelEnum SelectedRightPanelView
        {
            get => _stateSettings.SelectedRightPanelView;
            set { _stateSettings.SelectedRightPanelView = value; _stateSettings.Save(); }
        }

        public virtual NavigationToViewLeftPanelEnum SelectedLeftPanelView
        {
            get => _stateSettings.SelectedLeftPanelView;
            set { _stateSettings.SelectedLeftPanelView = value; _stateSettings.Save(); }
        }

        public PreferredItemViewTypeEnum SelectedGalleryItemViewType
        {
            get => _stateSettings.SelectedGalleryItemViewType;
            set { _stateSettings.SelectedGalleryItemViewType = value; _stateSettings.Save(); }
        }

        public PreferredItemHeightEnum SelectedGalleryItemHeight
        {
            get => _stateSettings.SelectedGalleryItemHeight;
            set { _stateSettings.SelectedGalleryItemHeight = value; _stateSettings.Save(); }
        }

        /// <summary>
        /// An increment such as LaunchNumber++ reads once, writes once and saves once.
        /// </summary>
        public int LaunchNumber
        {
            get => _stateSettings.LaunchNumber;
            set { _stateSettings.LaunchNumber = value; _stateSettings.Save(); }
        }

        /// <summary>
        /// Launches since the overdue subscription page was last left.
        /// </summary>
        public int LaunchNumberAfterOverdueShowed
        {
            get => _stateSettings.LaunchNumberAfterOverdueShowed;
            set { _stateSettings.LaunchNumberAfterOverdueShowed = value; _stateSettings.Save(); }
        }

        public bool IsFirstLaunch
        {
            get => _stateSettings.IsFirstLaunch;
            set { _stateSettings.IsFirstLaunch = value; _stateSettings.Save(); }
        }

        /// <summary>
        /// The date is stored exactly as given. No conversion to or from UTC happens here.
        /// </summary>
        public DateTime FirstLaunchDate
        {
            get => _stateSettings.FirstLaunchDate;
            set { _stateSettings.FirstLaunchDate = value; _stateSettings.Save(); }
        }

        public bool ShowWelcomeNotification
        {
            get => _stateSettings.ShowWelcomeNotification;
            set { _stateSettings.ShowWelcomeNotification = value; _stateSettings.Save(); }
        }

        public bool ShowSystemNotification
        {
            get => _stateSettings.ShowSystemNotification;
            set { _stateSettings.ShowSystemNotification = value; _stateSettings.Save(); }
        }

        public bool UseDynamicBackground
        {
            get => _stateSettings.UseDynamicBackground;
            set { _stateSettings.UseDynamicBackground = value; _stateSettings.Save(); }
        }

        public bool IsNeverCheckDrivers
        {
            get => _stateSettings.IsNeverCheckDrivers;
            set { _stateSettings.IsNeverCheckDrivers = value; _stateSettings.Save(); }
        }

        public System.Collections.Generic.List<FrameworkVersion> FrameworkVersions
        {
            // Each stored string is split on tabs. Only entries with exactly three fields, where
            // the third names a FrameworkCategory, survive. For example, an entry with fields A,
            // 1.0 and a name that isn't a category is dropped, and so is one with only A and 1.0.
            // A null stored list gives an empty result. Each call builds a new list, so adding to
            // the returned list changes nothing until the list is assigned back.
            get => (_stateSettings.FrameworkVersions ?? new System.Collections.Generic.List<string>())
                .Select(x => x.Split('\t'))
                .Where(x => x.Length == 3 && Enum.TryParse<FrameworkCategory>(x[2], out _))
                .Select(x => new FrameworkVersion(x[0], x[1], Enum.Parse<FrameworkCategory>(x[2])))
                .ToList();
            // Name, Version and Category are joined by tabs, with the category written as its enum
            // text so the getter can parse it back. A Name or Version that contains a tab reads
            // back as more than three fields and is then dropped. A null value throws inside
            // Select before the save.
            set { _stateSettings.FrameworkVersions = value.Select(x => $"{x.Name}\t{x.Version}\t{x.Category}").ToList(); _stateSettings.Save(); }
        }

        public void Load()
        {
            // Calls the same Load as the constructor. Use it to re-read stored values, since
            // nothing else in this class re-reads after construction.
            _stateSettings.Load();
        }

        public double AiAssistantPositionLeft
        {
            get => _stateSettings.AiAssistantPositionLeft;
            set { _stateSettings.AiAssistantPositionLeft = value; _stateSettings.Save(); }
        }

        public double AiAssistantPositionTop
        {
            get => _stateSettings.AiAssistantPositionTop;
            set { _stateSettings.AiAssistantPositionTop = value; _stateSettings.Save(); }
        }

        public double AiAssistantWidth
        {
            get => _stateSettings.AiAssistantWidth;
            set { _stateSettings.AiAssistantWidth = value; _stateSettings.Save(); }
        }

        public double AiAssistantHeight
        {
            get => _stateSettings.AiAssistantHeight;
            set { _stateSettings.AiAssistantHeight = value; _stateSettings.Save(); }
        }

        public bool IsAssistantPopupSeen
        {
            get => _stateSettings.IsAssistantPopupSeen;
            set { _stateSettings.IsAssistantPopupSeen = value; _stateSettings.Save(); }
        }

        public bool IsAiAssistantButtonSeen
        {
            get => _stateSettings.IsAiAssistantButtonSeen;
            set { _stateSettings.IsAiAssistantButtonSeen = value; _stateSettings.Save(); }
        }

        public bool IsSurveySkipped
        {
            get => _stateSettings.IsSurveySkipped;
            set { _stateSettings.IsSurveySkipped = value; _stateSettings.Save(); }
        }

        public bool AlwaysApplyWithoutProOnEdit
        {
            get => _stateSettings.AlwaysApplyWithoutProOnEdit;
            set { _stateSettings.AlwaysApplyWithoutProOnEdit = value; _stateSettings.Save(); }
        }

        public bool AlwaysApplyWithoutProOnExport
        {
            get => _stateSettings.AlwaysApplyWithoutProOnExport;
            set { _stateSettings.AlwaysApplyWithoutProOnExport = value; _stateSettings.Save(); }
        }

        public bool AlwaysApplyWithoutProFeatureOnExport
        {
            get => _stateSettings.AlwaysApplyWithoutProFeatureOnExport;
            set { _stateSettings.AlwaysApplyWithoutProFeatureOnExport = value; _stateSettings.Save(); }
        }

        public bool AlwaysApplyWithoutProOnPreset
        {
            get => _stateSettings.AlwaysApplyWithoutProOnPreset;
            set { _stateSettings.AlwaysApplyWithoutProOnPreset = value; _stateSettings.Save(); }
        }

        public bool IsPanoramaAnimationShowed
        {
            get => _stateSettings.IsPanoramaAnimationShowed;
            set { _stateSettings.IsPanoramaAnimationShowed = value; _stateSettings.Save(); }
        }

        public bool IsHdrMergeAnimationNeeded
        {
            get => _stateSettings.IsHdrMergeAnimationNeeded;
            set { _stateSettings.IsHdrMergeAnimationNeeded = value; _stateSettings.Save(); }
        }

        public bool GalleryPreviewAnimationEnabled
        {
            get => _stateSettings.GalleryPreviewAnimationEnabled;
            set { _stateSettings.GalleryPreviewAnimationEnabled = value; _stateSettings.Save(); }
        }

        public bool IsMobileToDesktopBannerShowed
        {
            get => _stateSettings.IsMobileToDesktopBannerShowed;
            set { _stateSettings.IsMobileToDesktopBannerShowed = value; _stateSettings.Save(); }
        }

        public bool IsReferralBannerClosed
        {
            get => _stateSettings.IsReferralBannerClosed;
            set { _stateSettings.IsReferralBannerClosed = value; _stateSettings.Save(); }
        }

        public bool IsNotificationSeen
        {
            get => _stateSettings.IsNotificationSeen;
            set { _stateSettings.IsNotificationSeen = value; _stateSettings.Save(); }
        }

        public bool IsLastNodeCloud
        {
            get => _stateSettings.IsLastNodeCloud;
            set { _stateSettings.IsLastNodeCloud = value; _stateSettings.Save(); }
        }

        public bool IsNewFreemiumUpgradeClosed
        {
            get => _stateSettings.IsNewFreemiumUpgradeClosed;
            set { _stateSettings.IsNewFreemiumUpgradeClosed = value; _stateSettings.Save(); }
        }

        public int BannerVersion
        {
            get => _stateSettings.BannerVersion;
            set { _stateSettings.BannerVersion = value; _stateSettings.Save(); }
        }

        public bool IsFocusStackingAnimationNeeded
        {
            get => _stateSettings.IsFocusStackingAnimationNeeded;
            set { _stateSettings.IsFocusStackingAnimationNeeded = value; _stateSettings.Save(); }
        }

        public bool IsUpscaleAnimationNeeded
        {
            get => _stateSettings.IsUpscaleAnimationNeeded;
            set { _stateSettings.IsUpscaleAnimationNeeded = value; _stateSettings.Save(); }
        }

        public bool IsUpdateAvailable
        {
            get => _stateSettings.IsUpdateAvailable;
            set { _stateSettings.IsUpdateAvailable = value; _stateSettings.Save(); }
        }

        public bool IsPanoramaAnimationNeeded
        {
            get => _stateSettings.IsPanoramaAnimationNeeded;
            set { _stateSettings.IsPanoramaAnimationNeeded = value; _stateSettings.Save(); }
        }

        public bool AlwaysApplyWithoutProOnSyncAdjustment
        {
            get => _stateSettings.AlwaysApplyWithoutProOnSyncAdjustment;
            set { _stateSettings.AlwaysApplyWithoutProOnSyncAdjustment = value; _stateSettings.Save(); }
        }

        public bool AlwaysApplyWithoutProFeatureOnEdit
        {
            get => _stateSettings.AlwaysApplyWithoutProFeatureOnEdit;
            set { _stateSettings.AlwaysApplyWithoutProFeatureOnEdit = value; _stateSettings.Save(); }
        }

        public bool AlwaysApplyWithoutProFeatureOnPreset
        {
            get => _stateSettings.AlwaysApplyWithoutProFeatureOnPreset;
            set { _stateSettings.AlwaysApplyWithoutProFeatureOnPreset = value; _stateSettings.Save(); }
        }

        public bool AlwaysApplyWithoutProFeatureOnSyncAdjustment
        {
            get => _stateSettings.AlwaysApplyWithoutProFeatureOnSyncAdjustment;
            set { _stateSettings.AlwaysApplyWithoutProFeatureOnSyncAdjustment = value; _stateSettings.Save(); }
        }

        public bool IsSurveyCompleted
        {
            get => _stateSettings.IsSurveyCompleted;
            set { _stateSettings.IsSurveyCompleted = value; _stateSettings.Save(); }
        }

        /// <summary>
        /// This is the live stored dictionary, not a copy. SaveNodeSortSettings below is what
        /// stores a change and saves it.
        /// </summary>
        public SerializableDictionary<SortSettingType, NodeSortSettingsDataModel> FolderNodesSortSettings => _stateSettings.FolderNodesSortSettings;

        public void SaveNodeSortSettings(SortSettingType type, NodeSortSettingsDataModel sortSettings)
        {
            // Assigns by key on Original, so a second call with the same type leaves only the
            // later settings stored under it, and then saves. FolderNodesSortSettings must already
            // be non-null.
            _stateSettings.FolderNodesSortSettings.Original[type] = sortSettings;
            _stateSettings.Save();
        }

        public SerializableDictionary<string, SortSettingsDataModel> ImagesSortSettings => _stateSettings.ImagesSortSettings;

        public void SaveImagesSortSettings(string extendedId, SortSettingsDataModel sortSettings)
        {
            // Works the same way as above, keyed by extendedId. Callers using the same extendedId
            // overwrite each other's sort settings.
            _stateSettings.ImagesSortSettings.Original[extendedId] = sortSettings;
            _stateSettings.Save();
        }

        public bool IsExist()
        {
            // Asks the state object directly, without loading or saving.
            return _stateSettings.IsExist();
        }
    }
}
