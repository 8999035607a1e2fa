/*
 * Holds the path of the open catalog file and derives from it the cache folders that sit beside
 * the catalog. SetCatalogFilePath must be called first, because the cache getters go through
 * GetCurrentCatalogFolderPath, which throws while no file path is set. Folder names come from the
 * injected IPathsProvider, and subclasses may override SetCatalogFilePath and GetCacheFolderPath.
 */
using System;
using System.IO;
using Common.Infrastructure.ApplicationEnvironment;
using Luminar.DAM.Infrastructure.Interfaces;

namespace Luminar.DAM.Infrastructure.Common;

public class DAMCatalogPathsProvider : IDAMCatalogPathsProvider
{
    public IPathsProvider PathsProvider { get; }
    public string CurrentCatalogFilePath { get; protected set; }
    public string CurrentCatalogDirectory { get; protected set; }

    public DAMCatalogPathsProvider(IPathsProvider pathsProvider)
    {
        PathsProvider = pathsProvider;
    }

    /// <summary>
    /// A null or empty path clears CurrentCatalogFilePath but keeps the previous directory, so
    /// TryGetCurrentCatalogFolderPath can still succeed afterwards.
    /// </summary>
    public virtual void SetCatalogFilePath(string catalogFilePath)
    {
        CurrentCatalogFilePath = catalogFilePath;

        if (!string.IsNullOrEmpty(catalogFilePath))
        {
            CurrentCatalogDirectory = Path.GetDirectoryName(catalogFilePath);
        }
    }

    public bool TryGetCurrentCatalogFolderPath(out string catalogFolderPath)
    {
        if (!string.IsNullOrEmpty(CurrentCatalogDirectory))
        {
            catalogFolderPath = CurrentCatalogDirectory;
            return true;
        }

        catalogFolderPath = null;
        return false;
    }

    public string GetCurrentCatalogFolderPath()
    {
        if (string.IsNullOrEmpty(CurrentCatalogFilePath))
        {
            throw new NullReferenceException("CurrentCatalogFilePath is null");
        }

        return Path.GetDirectoryName(CurrentCatalogFilePath);
    }

    public virtual string GetCacheFolderPath()
    {
        return Path.Combine(GetCurrentCatalogFolderPath(), PathsProvider.CacheDocumentsFolderName);
    }

    public string GetCacheResourcesFolderPath()
    {
        return Path.Combine(GetCurrentCatalogFolderPath(),
            PathsProvider.CacheDocumentsFolderName,
            PathsProvider.CacheResourcesFolderName);
    }

    /// <summary>
    /// Lists only the direct subfolders of the cache folder. Directory.GetDirectories throws if
    /// that folder does not exist.
    /// </summary>
    public string[] GetTempDirectories()
    {
        return Directory.GetDirectories(GetCacheFolderPath());
    }

    public string GetAppResourcePath()
    {
        return Path.Combine(GetCacheFolderPath(), PathsProvider.ResourcesDirectoryName);
    }
}
