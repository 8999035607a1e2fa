using Common.Infrastructure.Enums.Dialogs;

namespace Common.Infrastructure.Interfaces.Dialogs
{
    /// <summary>
    /// Asks what to do with a file that already exists.
    /// </summary>
    public interface IFileOverwriteDialog
    {
        FileOverwriteEnum ShowDialog(string fileName, bool showApplyToAllOption = false);
    }
}
