using System;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics.Loggers;
using Luminar.DAM.Core.Helpers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Models.Backup;
using Luminar.DAM.Infrastructure.Interfaces;

namespace Luminar.DAM.Core.Managers
{
    /// <summary>
    /// Backups of the local catalogue, in a folder beside it: the catalogue is copied there when it
    /// opens, once a session, and the newest copies are kept. A catalogue that can't be opened is
    /// put back from one; the resources of its edits are copied beside the backups.
    /// </summary>
    public class BackupManager : IBackupManager
    {
        /// <summary>
        /// How many backups of a catalogue are kept.
        /// </summary>
        public const int MaxBackupsCount = 5;

        private const string ResourcesFolderName = "Resources";

        private readonly IDBManager _dbManager;
        private readonly IDAMPathsProvider _pathsProvider;
        private readonly IDAMCatalogPathsProvider _catalogPathsProvider;
        private readonly IFileSystem _fileSystem;
        private string _backupDirectoryPath;
        private bool _isBackedUpInSession;

        public BackupManager(IDBManager dbManager, IDAMPathsProvider pathsProvider, IDAMCatalogPathsProvider catalogPathsProvider, IFileSystem fileSystemApi,
            IEventMediatorContainer mediatorContainer)
        {
            _dbManager = dbManager;
            _pathsProvider = pathsProvider;
            _catalogPathsProvider = catalogPathsProvider;
            _fileSystem = fileSystemApi ?? new FileSystem();
        }

        private string BackupExtension => _pathsProvider.LuminarBackupExtension;

        public void UpdateBackupStorage(string catalogDirectoryPath)
        {
            _backupDirectoryPath = BackupHelper.GetBackupDirectoryPath(catalogDirectoryPath);
        }

        /// <summary>
        /// Copies the catalogue, with what is written to it so far, to a new backup; the oldest
        /// beyond the count kept go.
        /// </summary>
        public async Task BackupCatalogAsync(string pathToCatalog)
        {
            if (string.IsNullOrEmpty(pathToCatalog) || !_fileSystem.File.Exists(pathToCatalog))
            {
                return;
            }
            await _dbManager.WaitDBOperationsAsync().ConfigureAwait(false);
            string backupDirectory = _backupDirectoryPath ?? BackupHelper.GetBackupDirectoryPath(Path.GetDirectoryName(pathToCatalog));
            _fileSystem.Directory.CreateDirectory(backupDirectory);
            string backupPath = Path.Combine(backupDirectory, $"{Path.GetFileNameWithoutExtension(pathToCatalog)}_{DateTime.Now:yyyyMMdd_HHmmss_fff}{BackupExtension}");
            _fileSystem.File.Copy(pathToCatalog, backupPath, true);
            _isBackedUpInSession = true;
            foreach (IBackupModel old in BackupHelper.GetFilesBackups(backupDirectory, BackupExtension).OrderByDescending(x => x.CreationDate).ThenByDescending(x => x.Name).Skip(MaxBackupsCount))
            {
                _fileSystem.File.Delete(old.FullPath);
            }
        }

        /// <summary>
        /// The resources of the catalogue's edits are copied beside its backups, where they are
        /// not yet.
        /// </summary>
        public void BackupResources()
        {
            try
            {
                if (string.IsNullOrEmpty(_backupDirectoryPath) || !_catalogPathsProvider.TryGetCurrentCatalogFolderPath(out _))
                {
                    return;
                }
                string resourcesPath = _catalogPathsProvider.GetCacheResourcesFolderPath();
                if (!_fileSystem.Directory.Exists(resourcesPath))
                {
                    return;
                }
                string backupResourcesPath = Path.Combine(_backupDirectoryPath, ResourcesFolderName);
                _fileSystem.Directory.CreateDirectory(backupResourcesPath);
                foreach (string file in _fileSystem.Directory.GetFiles(resourcesPath))
                {
                    string backupFile = Path.Combine(backupResourcesPath, Path.GetFileName(file));
                    if (!_fileSystem.File.Exists(backupFile))
                    {
                        _fileSystem.File.Copy(file, backupFile);
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                Log.Error("Error while backing up the catalog's resources. " + e.Message);
            }
        }

        /// <summary>
        /// The catalogue changed: it is backed up when it was not yet in this session.
        /// </summary>
        public void RequestBackup()
        {
            if (!_isBackedUpInSession && !string.IsNullOrEmpty(_catalogPathsProvider?.CurrentCatalogFilePath))
            {
                BackupCatalogAsync(_catalogPathsProvider.CurrentCatalogFilePath).ContinueWith(x => Log.Error(x.Exception), TaskContinuationOptions.OnlyOnFaulted);
            }
        }

        /// <summary>
        /// Puts the catalogue back from the backup given, or from its newest one, and opens it: the
        /// catalogue that failed is kept aside, and its previews' database is made anew. False
        /// when there is no backup or the catalogue put back does not open.
        /// </summary>
        public async Task<bool> TryRestoreCatalogAsync(string catalogFilePath, string previewCatalogFilePath, string backupModel = null)
        {
            try
            {
                string backupPath = backupModel ?? BackupHelper.GetFilesBackups(BackupHelper.GetBackupDirectoryPath(Path.GetDirectoryName(catalogFilePath)), BackupExtension)
                    .OrderByDescending(x => x.CreationDate).ThenByDescending(x => x.Name).FirstOrDefault()?.FullPath;
                if (string.IsNullOrEmpty(backupPath) || !_fileSystem.File.Exists(backupPath) || _dbManager.GetDBMajorVersion(backupPath) < 0)
                {
                    return false;
                }
                if (_fileSystem.File.Exists(catalogFilePath))
                {
                    _fileSystem.File.Copy(catalogFilePath, $"{catalogFilePath}.{DateTime.Now:yyyyMMdd_HHmmss}.failed", true);
                }
                _fileSystem.File.Copy(backupPath, catalogFilePath, true);
                if (!string.IsNullOrEmpty(previewCatalogFilePath) && _fileSystem.File.Exists(previewCatalogFilePath))
                {
                    _fileSystem.File.Delete(previewCatalogFilePath);
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                Log.Error($"The catalog '{catalogFilePath}' could not be restored. {e.Message}");
                return false;
            }
            return (await _dbManager.LoadCatalogAsync(catalogFilePath, previewCatalogFilePath).ConfigureAwait(false)).IsCatalogOpened;
        }
    }
}
