using System;

namespace Luminar.DAM.Core.Models.Backup
{
    /// <summary>
    /// A backup of a catalogue: its file and when it was written.
    /// </summary>
    public interface IBackupModel
    {
        string FullPath { get; }

        string Name { get; }

        DateTime CreationDate { get; }
    }
}
