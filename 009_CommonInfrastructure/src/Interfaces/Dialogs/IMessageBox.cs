using Common.Infrastructure.Enums.Dialogs;

namespace Common.Infrastructure.Interfaces.Dialogs
{
    /// <summary>
    /// A plain message box with a caption, a text and a set of buttons.
    /// </summary>
    public interface IMessageBox
    {
        DialogResult Show(string message);

        DialogResult Show(string caption, string message);

        DialogResult Show(string caption, string message, CustomMessageBoxButton button);

        DialogResult ShowWarning(string caption, string text);

        DialogResult ShowError(string caption, string text);
    }
}
