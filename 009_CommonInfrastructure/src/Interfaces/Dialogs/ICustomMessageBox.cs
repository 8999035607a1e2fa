using Common.Infrastructure.DataModels.Dialogs;
using Common.Infrastructure.Enums.Dialogs;

namespace Common.Infrastructure.Interfaces.Dialogs
{
    /// <summary>
    /// A message box laid out from a MessageBoxInfo.
    /// </summary>
    public interface ICustomMessageBox
    {
        DialogResult ShowDialog(MessageBoxInfo info);
    }
}
