namespace Common.Infrastructure.ApplicationEnvironment
{
    /// <summary>
    /// Where the application keeps its settings, caches and resources.
    /// </summary>
    public interface IPathsProvider
    {
        string HistoryStepExtension { get; }

        string ResourcesDirectoryName { get; }

        string CacheDocumentsFolderName { get; }

        string CacheResourcesFolderName { get; }

        string GetSystemAppDataFolderPath();

        string GetApplicationDataFolderName();

        string GetAppSettingsFolder();

        string GetCacheFolderPath();

        /// <summary>
        /// The folders of the documents in the cache folder.
        /// </summary>
        string[] GetTempDirectories();

        /// <summary>
        /// The folder of the presets the user saved.
        /// </summary>
        string GetUserPresetsPath();

        /// <summary>
        /// The folder of the preset packs the user installed.
        /// </summary>
        string GetExternalPresetsPath();
    }
}
