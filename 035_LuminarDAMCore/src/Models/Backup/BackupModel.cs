/*
 * Describes one catalogue backup file from its file information, read once when the model is
 * built.
 */
using System;
using System.IO;

namespace Luminar.DAM.Core.Models.Backup
{
    /// <summary>
    /// A backup file of a catalogue.
    /// </summary>
    public class BackupModel : IBackupModel
    {
        public BackupModel(FileInfo file)
        {
            FullPath = file.FullName;
            Name = file.Name;
            // The file's last write time serves as the creation date.
            CreationDate = file.LastWriteTime;
        }

        public string FullPath { get; }

        public string Name { get; }

        public DateTime CreationDate { get; }
    }
}
