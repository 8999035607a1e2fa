using System.Windows.Forms;
using Common.Infrastructure.Interfaces.Dialogs;

namespace Luminar.UI.Dialogs
{
    /// <summary>
    /// A file dialog of Windows Forms behind IDialog.
    /// </summary>
    class Dialog : IDialog
    {
        private readonly FileDialog _dialog;

        public Dialog(FileDialog dialog)
        {
            _dialog = dialog;
        }

        public string FileName => _dialog.FileName;

        public bool? ShowDialog()
        {
            return _dialog.ShowDialog() == DialogResult.OK;
        }
    }
}
