using System;
using Common.Infrastructure.Enums;
using Luminar.DAM.Core.Enums;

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

        bool IsExist();
    }
}
