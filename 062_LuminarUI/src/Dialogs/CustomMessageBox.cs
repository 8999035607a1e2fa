using System.Windows;
using Common.Infrastructure.DataModels.Dialogs;
using Common.Infrastructure.Interfaces.Dialogs;
using Luminar.UI.Views.Dialogs;
using DialogResult = Common.Infrastructure.Enums.Dialogs.DialogResult;

namespace Luminar.UI.Dialogs
{
    /// <summary>
    /// Shows the program's message box over the main window and gives the pressed button, with
    /// CheckboxChecked added when its check box was ticked. A call from another thread (a page's
    /// delayed connection message) shows it on the program's UI thread.
    /// </summary>
    public class CustomMessageBox : ICustomMessageBox
    {
        public DialogResult ShowDialog(MessageBoxInfo info)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher != null && !dispatcher.CheckAccess())
            {
                return dispatcher.Invoke(() => ShowDialog(info));
            }

            var result = DialogResult.Cancel;
            var view = new CustomMessageBoxView();
            var owner = Application.Current?.MainWindow;
            if (owner != null && owner.IsVisible)
            {
                view.Owner = owner;
            }
            else
            {
                view.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            view.MessageBoxClosed += (sender, args) => result = ToDialogResult(args.DialogResult)
                | (args.IsCheckboxChecked ? DialogResult.CheckboxChecked : DialogResult.None);
            view.ShowDialog(info);
            return result;
        }

        private static DialogResult ToDialogResult(MessageBoxResult result)
        {
            switch (result)
            {
                case MessageBoxResult.OK:
                    return DialogResult.OK;
                case MessageBoxResult.Yes:
                    return DialogResult.Yes;
                case MessageBoxResult.No:
                    return DialogResult.No;
                default:
                    return DialogResult.Cancel;
            }
        }
    }
}
