/*
 * Adds multi-selection to the Dialog wrapper, reading and writing through a typed reference to the
 * same OpenFileDialog that is passed to the base class.
 */
#region Usings

using System.Windows.Forms;
using Common.Infrastructure.Interfaces.Dialogs;

#endregion Usings

namespace Luminar.UI.Dialogs
{
	class OpenDialog : Dialog, IOpenDialog
	{
		public bool Multiselect
		{
			get => _dialog.Multiselect;
			set => _dialog.Multiselect = value;
		}

		public string[] FileNames => _dialog.FileNames;

		private readonly OpenFileDialog _dialog;
		public OpenDialog(OpenFileDialog dialog) : base(dialog)
		{
			_dialog = dialog;
		}
	}
}
