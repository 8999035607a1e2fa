/*
 * Implements the backup interface for a cloud catalog, where only the cleanup of cached files left
 * behind by cloud sync does any work. The other members return at once with a completed task, an
 * empty path or false. Cleanup asks the database manager for dangling states and resources,
 * deletes their cached files, and then clears those database records.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Threading.Tasks;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Managers;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics.Loggers;
using DBCoreWinWrapper;
using Luminar.DAM.Infrastructure.Interfaces;

namespace Luminar.DAM.Core.Managers;

public class CloudBackupManager : IBackupManager
{
    private readonly IDBManager _dbManager;
    private readonly IFileSystem _fileSystemApi;
    private readonly IDAMCatalogPathsProvider _catalogPathsProvider;

    public CloudBackupManager(IDBManager dbManager, IDAMCatalogPathsProvider catalogPathsProvider, IFileSystem fileSystemApi)
    {
        _catalogPathsProvider = catalogPathsProvider;
        _dbManager = dbManager;
        _fileSystemApi = fileSystemApi;
    }

    public Task BackupCatalogAsync(string pathToCatalog)
    {
        // Completes immediately and writes nothing; the zip, restore and storage members below are
        // likewise empty.
        return Task.CompletedTask;
    }

    public void BackupResources()
    {
        // States and resources are cleaned in separate try blocks, so an error in one does not
        // stop the other. Within each block the files are deleted before the records are cleared;
        // if a deletion throws, the clear is skipped and the dangling entries stay in the database
        // for a later call.
        try
        {
            DeleteDanglingStates();
            _dbManager.ClearCloudSyncDanglingStates();
        }
        catch (Exception e)
        {
            Log.Error("Error while clearing dangling states for Cloud catalog. " + e.Message);
        }
        
        try
        {
            DeleteDanglingResources();
            _dbManager.ClearCloudSyncDanglingResources();
        }
        catch (Exception e)
        {
            Log.Error("Error while clearing dangling resources for Cloud catalog. " + e.Message);
        }
    }

    public Task CreateZipCatalogBackupAsync(string fileName)
    {
        return Task.CompletedTask;
    }

    public Task<string> GetRestoredCatalogFilePathFromZipAsync(string extractionPath)
    {
        return Task.FromResult(string.Empty);
    }

    public void RequestBackup()
    {
    }

    public Task<bool> TryRestoreCatalogAsync(string catalogFilePath, string previewCatalogFilePath, string backupModel = null)
    {
        // Returning false reports that no restore took place.
        return Task.FromResult(false);
    }
    
    public void UpdateBackupStorage(string catalogDirectoryPath)
    {
    }
    
    private void DeleteDanglingResources()
    {
        // Only the file name is kept from the stored path, and the existence check and delete act
        // on that name inside the cache resources folder.
        List<DBResourceWrapper> danglingResources = _dbManager.GetCloudSyncDanglingResources();
        if (danglingResources.HasItems())
        {
            foreach (DBResourceWrapper danglingResource in danglingResources)
            {
                // For a stored path such as photos/edit/abc.dat, only abc.dat is looked up.
                var filename = Path.GetFileName(danglingResource.Path);
                if (filename is not null)
                {
                    string filePath = Path.Combine(_catalogPathsProvider.GetCacheResourcesFolderPath(), filename);
                    if (_fileSystemApi.File.Exists(filePath))
                    {
                        _fileSystemApi.File.Delete(filePath);
                    }
                }
            }
        }
    }

    private void DeleteDanglingStates()
    {
        List<IDBImageStateWrapper> danglingStates = _dbManager.GetCloudSyncDanglingImageStates();
        if (danglingStates.HasItems())
        {
            foreach (IDBImageStateWrapper danglingState in danglingStates)
            {
                // State files are named by the state's Guid alone and sit directly in the cache
                // folder, not the resources folder. A null Guid makes Path.Combine throw, which
                // ends the loop and skips the database clear.
                string filePath = Path.Combine(_catalogPathsProvider.GetCacheFolderPath(), danglingState.Guid);
                if(!string.IsNullOrEmpty(filePath) && _fileSystemApi.File.Exists(filePath))
                {
                    _fileSystemApi.File.Delete(filePath);
                }
            }
        }
    }
}
