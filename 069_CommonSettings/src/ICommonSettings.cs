using System.Collections.Generic;

namespace Common.Settings
{
    /// <summary>
    /// The settings the program's editors share.
    /// </summary>
    public interface ICommonSettings
    {
        /// <summary>
        /// How the last image was given out: saved to disk or shared; None before the first.
        /// </summary>
        Common.Infrastructure.Enums.ExportType ExportType { get; }

        /// <summary>
        /// Adds LUT files to the recently used ones.
        /// </summary>
        void AddRecentLutFiles(IEnumerable<string> lutFiles);

        /// <summary>
        /// Adds a tool (by its kind's name) to the favourite tools.
        /// </summary>
        void AddFavoriteTool(string tool);

        void DeleteFavoriteTool(string tool);

        /// <summary>
        /// The favourite tools, in the user's order.
        /// </summary>
        IReadOnlyList<string> GetFavoriteTools();

        /// <summary>
        /// Keeps the favourite tools in the given order.
        /// </summary>
        void ReorderFavoriteTools(List<string> tools);

        /// <summary>
        /// Whether the favourite tools have been given their first order.
        /// </summary>
        bool IsFavoriteToolsOrdered { get; set; }

        /// <summary>
        /// Whether the default favourite tools have been added once.
        /// </summary>
        bool IsDefaultFavoriteToolsAdded { get; set; }

        /// <summary>
        /// The tool groups the user left collapsed, by name.
        /// </summary>
        IReadOnlySet<string> GetCollapsedFilterGroups();

        void AddCollapsedFilterGroup(string groupName);

        void DeleteCollapsedFilterGroup(string groupName);

        /// <summary>
        /// Whether the edits tab's hints are shown; each stays hidden once the user closes it.
        /// </summary>
        VisibilitySettings VisibilitySettings { get; }

        void SetHistoryHintVisibility(bool isVisible);

        void SetProExtensionsHintVisibility(bool isVisible);

        /// <summary>
        /// Whether feedback is asked about this tool or effect: it has been used before.
        /// </summary>
        bool IsExistInFeedbackSet(string name);

        /// <summary>
        /// How many times the tool or effect has been used; 0 before its first use.
        /// </summary>
        int GetFeedbackShowCounter(string name);

        void IncreaseFeedbackShowCounter(string name);

        /// <summary>
        /// The texture file the user last added to each texture filter; null before the first.
        /// </summary>
        string GetCustomSkyTexture();

        void SetCustomSkyTexture(string filePath);

        string GetCustomColorTransferTexture();

        void SetCustomColorTransferTexture(string filePath);

        string GetCustomOverlayTexture();

        void SetCustomOverlayTexture(string filePath);

        /// <summary>
        /// The sort settings saved for each presets collection; a collection never sorted has none.
        /// </summary>
        IEnumerable<(Common.Infrastructure.Enums.PresetCollectionType, PresetsSortSettings)> GetPresetsSortSettings();

        void SavePresetsSortSettings(Common.Infrastructure.Enums.PresetCollectionType collectionType, PresetsSortSettings sortSettings);

        /// <summary>
        /// The migration's additions: favourite presets, favourite collections and user presets
        /// carried over from an older settings file; those already known are kept as they are.
        /// </summary>
        void TryAddFavoritePresets(IEnumerable<string> uuids);

        void TryAddFavoritePresetCollections(IEnumerable<string> guids);

        void TryAddUserPresets(IEnumerable<string> uuids);

        /// <summary>
        /// The names of the extension panels the user left collapsed.
        /// </summary>
        IReadOnlySet<string> GetCollapsedExtensions();

        void AddCollapsedExtension(string extensionName);

        void DeleteCollapsedExtension(string extensionName);
    }
}
