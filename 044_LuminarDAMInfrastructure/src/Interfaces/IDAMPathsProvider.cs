using Common.Infrastructure.ApplicationEnvironment;

namespace Luminar.DAM.Infrastructure.Interfaces;

/// <summary>
/// Adds catalog, state and error-file locations to the general paths provider.
/// </summary>
public interface IDAMPathsProvider : IPathsProvider
{
    string DefaultDbExtension { get; }

    /// <summary>
    /// The extension of a catalogue's backups.
    /// </summary>
    string LuminarBackupExtension { get; }

    string GetStateSettingsDirectoryPath();

    /// <summary>
    /// The name of the contents folder inside a preset's bundle folder.
    /// </summary>
    string GetContentFolderName();

    string GetCriticalErrorFilePath();

    string GetStateSettingsFilePath();

    string GetBlackListFilePath();

    /// <summary>
    /// The folder of the texture previews' cache.
    /// </summary>
    string GetTextureCacheFolderPath();

    /// <summary>
    /// The application's data folder, and the full path of the running program.
    /// </summary>
    string GetDataFolderPath();

    string GetAppExeFullPath();

    /// <summary>
    /// A null or empty folderPath falls back to the Pictures folder.
    /// </summary>
    string CreateDefaultDBCatalogFilePath(string folderPath);
}
