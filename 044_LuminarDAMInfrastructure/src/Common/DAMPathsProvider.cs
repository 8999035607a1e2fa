/*
 * Adds catalog-related paths to the shared PathsProvider. These are the error, log, state
 * settings, black list and texture cache paths under the system app data or app settings folders,
 * and the default catalog location. A subclass supplies the application name and may change the
 * catalog extension. The two state settings paths are computed on first use and kept in fields, so
 * later changes to the base folders do not reach them.
 */
using System.IO;
using Common.Infrastructure.ApplicationEnvironment;
using Luminar.DAM.Infrastructure.Interfaces;

namespace Luminar.DAM.Infrastructure.Common;

public abstract class DAMPathsProvider : PathsProvider, IDAMPathsProvider
{
    private static string InstallerErrorFileName = "installer_error.error";

    protected string DefaultDbFolderName { get; }

    public virtual string DefaultDbExtension => ".luminar";

    /// <summary>
    /// A backup is a copy of the catalogue, so it keeps the catalogue's extension.
    /// </summary>
    public virtual string LuminarBackupExtension => DefaultDbExtension;

    protected DAMPathsProvider(string applicationName)
        : base(applicationName)
    {
        // With an application name of Luminar, the catalog folder name and the file's base name
        // both become "Luminar Catalog".
        DefaultDbFolderName = applicationName + " Catalog";
    }

    private string _stateSettingsDirectoryPath;

    private string _stateSettingsFilePath;

    public string GetContentFolderName() => "Contents";

    public string GetStateSettingsDirectoryPath()
    {
        var applicationDataFolderName = GetApplicationDataFolderName();
        return _stateSettingsDirectoryPath ?? (_stateSettingsDirectoryPath =
                   Path.Combine(GetSystemAppDataFolderPath(), applicationDataFolderName));
    }

    public string GetInstallerErrorFilePath()
    {
        return Path.Combine(GetSystemAppDataFolderPath(),
            GetApplicationDataFolderName(),
            InstallerErrorFileName);
    }

    public string GetCriticalErrorFilePath()
    {
        return Path.Combine(GetSystemAppDataFolderPath(),
            GetApplicationDataFolderName(),
            "Logs",
            "CriticalError.dat");
    }

    public string GetDataFolderPath() => Path.Combine(GetAppSettingsFolder(), DataFolderName);

    public string GetAppExeFullPath() => System.Environment.ProcessPath;

    public string GetTextureCacheFolderPath() => Path.Combine(GetCacheFolderPath(), "Textures");

    public string GetStateSettingsFilePath()
    {
        return _stateSettingsFilePath
               ?? (_stateSettingsFilePath = Path.Combine(GetStateSettingsDirectoryPath(), "StateSettings.xml"));
    }

    public string GetBlackListFilePath()
    {
        var applicationDataFolderName = GetApplicationDataFolderName();
        return Path.Combine(GetSystemAppDataFolderPath(),
            applicationDataFolderName,
            DataFolderName,
            "black_list.dat");
    }

    /// <summary>
    /// A null or empty folder falls back to the pictures folder. The catalog gets its own subfolder
    /// with the same name as the file, so folder Photos and name "Luminar Catalog" give
    /// Photos\Luminar Catalog\Luminar Catalog.luminar.
    /// </summary>
    public string CreateDefaultDBCatalogFilePath(string folderPath)
    {
        var directoryPath = !string.IsNullOrEmpty(folderPath) ? folderPath : GetPicturesFolderPath();
        var dbFileName = DefaultDbFolderName + DefaultDbExtension;
        return Path.Combine(directoryPath, DefaultDbFolderName, dbFileName);
    }
}
