using Common.Infrastructure.DataModels.Dialogs;
using Common.Infrastructure.Enums.Dialogs;
using Common.Infrastructure.Interfaces.Dialogs;

namespace Luminar.UI.Dialogs
{
	/// <summary>
	/// The program's message box as a notice: it only informs, so it has the OK button alone.
	/// </summary>
	public class CustomInfoBox : CustomMessageBox, ICustomMessageBox
	{
		DialogResult ICustomMessageBox.ShowDialog(MessageBoxInfo info)
		{
			info.Buttons = CustomMessageBoxButton.OK;
			return ShowDialog(info);
		}
	}
}
