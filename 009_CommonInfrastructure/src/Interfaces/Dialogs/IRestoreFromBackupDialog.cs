using System.Threading.Tasks;
using Common.Infrastructure.Structures.Dialog;

namespace Common.Infrastructure.Interfaces.Dialogs
{
    /// <summary>
    /// Asks what to do with a catalogue that can't be opened: open another, create one, restore a
    /// backup or close the program.
    /// </summary>
    public interface IRestoreFromBackupDialog
    {
        Task<RestoreFromBackupDialogResult> ShowAutoBackupDialogAsync(string catalogPath);
    }
}
