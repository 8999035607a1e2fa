using Common.Infrastructure.Enums.Dialogs;
using Common.Infrastructure.Interfaces.Dialogs;

namespace Luminar.UI.Dialogs
{
	/// <summary>
	/// Asks what to do with a cloud image that the import folder already holds. The duplicates of
	/// one download come in a batch, so the answer can always be kept for the rest of them.
	/// </summary>
	public class DuplicateAlertDialog : FileOverwriteDialog, IFileOverwriteDialog
	{
		private readonly string _fileName;

		public DuplicateAlertDialog(string fileName)
		{
			_fileName = fileName;
		}

		FileOverwriteEnum IFileOverwriteDialog.ShowDialog(string fileName, bool showApplyToAllOption)
		{
			return ShowDialog(fileName ?? _fileName, true);
		}
	}
}
