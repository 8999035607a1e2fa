using System.Threading.Tasks;

namespace Luminar.DAM.Core.Interfaces.Managers
{
    /// <summary>
    /// Keeps backups of the catalogue and of the files its history states use, and restores a
    /// catalogue from one.
    /// </summary>
    public interface IBackupManager
    {
        Task BackupCatalogAsync(string pathToCatalog);

        /// <summary>
        /// Deals with the resource files and history states that nothing uses any more.
        /// </summary>
        void BackupResources();

        /// <summary>
        /// Asks for a backup after the catalogue changed.
        /// </summary>
        void RequestBackup();

        /// <summary>
        /// Puts the backup in place of the catalogue; false when that could not be done.
        /// </summary>
        Task<bool> TryRestoreCatalogAsync(string catalogFilePath, string previewCatalogFilePath, string backupModel = null);

        /// <summary>
        /// Backups go beside the catalogue in this folder from now on.
        /// </summary>
        void UpdateBackupStorage(string catalogDirectoryPath);
    }
}
