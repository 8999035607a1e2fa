using System.Collections.Generic;
using System.IO;
using System.Linq;
using Luminar.DAM.Core.Models.Backup;

namespace Luminar.DAM.Core.Helpers
{
    /// <summary>
    /// Where a catalogue's backups are kept (a folder beside the catalogue) and which they are.
    /// </summary>
    public static class BackupHelper
    {
        public const string BackupDirectoryName = "Backups";

        public static string GetBackupDirectoryPath(string catalogDirectoryPath)
        {
            return Path.Combine(catalogDirectoryPath, BackupDirectoryName);
        }

        /// <summary>
        /// The backups in the folder, the files with the backups' extension; none when there is no
        /// such folder.
        /// </summary>
        public static List<IBackupModel> GetFilesBackups(string backupDirectoryPath, string backupExtension)
        {
            if (!Directory.Exists(backupDirectoryPath))
            {
                return new List<IBackupModel>();
            }
            return new DirectoryInfo(backupDirectoryPath).GetFiles("*" + backupExtension)
                .Select(x => (IBackupModel)new BackupModel(x))
                .ToList();
        }
    }
}
