using Common.Infrastructure.Enums.Dialogs;

namespace Common.Infrastructure.Structures.Dialog
{
    /// <summary>
    /// The answer of the dialog shown when a catalogue can't be opened: the button, the catalogue
    /// chosen and the backup to restore it from.
    /// </summary>
    public readonly struct RestoreFromBackupDialogResult
    {
        public RestoreFromBackupDialogResult(string catalogPath, string backupPath, RestoreFromBackupDialogButton button)
        {
            CatalogPath = catalogPath;
            BackupPath = backupPath;
            Button = button;
        }

        public string CatalogPath { get; }

        public string BackupPath { get; }

        public RestoreFromBackupDialogButton Button { get; }
    }
}
