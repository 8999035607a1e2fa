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

        string SelectedNodeId { get; set; }

        string SelectedDocumentGuid { get; set; }

        ViewModesEnum SelectedViewMode { get; set; }

        NavigationToViewRightPanelEnum SelectedRightPanelView { get; set; }

        NavigationToViewLeftPanelEnum SelectedLeftPanelView { get; set; }

        PreferredItemHeightEnum SelectedGalleryItemHeight { get; set; }

        int LaunchNumber { get; set; }

        bool IsFirstLaunch { get; set; }

        DateTime FirstLaunchDate { get; set; }

        bool ShowWelcomeNotification { get; set; }

        bool ShowSystemNotification { get; set; }

        /// <summary>
        /// Whether the settings were ever written.
        /// </summary>
        bool IsSurveySkipped { get; set; }

        bool IsSurveyCompleted { get; set; }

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
