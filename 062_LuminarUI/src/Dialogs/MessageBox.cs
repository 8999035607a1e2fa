/*
 * Implements IMessageBox by opening a new CustomMessageBox for every call, with the caption, text
 * and buttons wrapped in a MessageBoxInfo.
 */
#region Usings

using Common.Infrastructure.DataModels.Dialogs;
using Common.Infrastructure.Enums.Dialogs;
using Common.Infrastructure.Interfaces.Dialogs;

#endregion Usings

namespace Luminar.UI.Dialogs
{
	public class MessageBox : IMessageBox
	{
		/// <summary>
		/// Shown with an empty caption; like the other OK-only overloads, it ignores the box's
		/// result and returns OK.
		/// </summary>
		public DialogResult Show(string message)
		{
			ShowCustomDialog(string.Empty, message, CustomMessageBoxButton.OK);

			return DialogResult.OK;
		}

		public DialogResult Show(string caption, string message)
		{
			ShowCustomDialog(caption, message, CustomMessageBoxButton.OK);

			return DialogResult.OK;
		}

		/// <summary>
		/// The only overload that returns what the user actually chose.
		/// </summary>
		public DialogResult Show(string caption, string message, CustomMessageBoxButton button)
		{
			return ShowCustomDialog(caption, message, button);
		}

		/// <summary>
		/// Shows the same OK box as Show; ShowError does the same.
		/// </summary>
		public DialogResult ShowWarning(string caption, string text)
		{
			ShowCustomDialog(caption, text, CustomMessageBoxButton.OK);

			return DialogResult.OK;
		}

		public DialogResult ShowError(string caption, string text)
		{
			ShowCustomDialog(caption, text, CustomMessageBoxButton.OK);

			return DialogResult.OK;
		}

		private DialogResult ShowCustomDialog(string caption, string text, CustomMessageBoxButton buttons)
		{
			var dialog = new CustomMessageBox();
			return dialog.ShowDialog(new MessageBoxInfo(caption, text, buttons));
		}
	}
}
