/*
 * Asks whether to replace a file that already exists, and turns the custom message box's flag
 * result into a FileOverwriteEnum that combines an apply-to-all part with an action part.
 */
#region Usings

using Common.Infrastructure.DataModels.Dialogs;
using Common.Infrastructure.Enums.Dialogs;
using Common.Infrastructure.Interfaces.Dialogs;
using static Common.Localizer.Helpers.TranslatorExtension;

#endregion Usings

namespace Luminar.UI.Dialogs
{
	public class FileOverwriteDialog : IFileOverwriteDialog
	{
		public FileOverwriteEnum ShowDialog(string fileName, bool showApplyToAllOption = false)
		{
			var info = new MessageBoxInfo(Translate("Replace or Skip Files"), string.Format(Translate("'{0}' already exists. Do you want to replace it?"), fileName))
			{
				// Yes, No and Cancel are relabelled Replace, Keep both and Skip; the checkbox
				// appears only when showApplyToAllOption is true.
				Buttons = CustomMessageBoxButton.YesNoCancel,
				YesButtonText = Translate("Replace"),
				NoButtonText = Translate("Keep both"),
				CancelButtonText = Translate("Skip"),
				ShowCheckbox = showApplyToAllOption,
				CheckboxText = Translate("Apply to All")
			};

			var dialog = new CustomMessageBox();
			var result = dialog.ShowDialog(info);

			// For example, ticking Apply to All and pressing Keep both gives ApplyToAll |
			// NotOverwrite; Skip, or any result without Yes or No, gives Cancel.
			var returnValue = result.HasFlag(DialogResult.CheckboxChecked)
				? FileOverwriteEnum.ApplyToAll
				: FileOverwriteEnum.DoNotApplyToAll;

			returnValue |= result.HasFlag(DialogResult.Yes)
				? FileOverwriteEnum.Overwrite
				: result.HasFlag(DialogResult.No)
					? FileOverwriteEnum.NotOverwrite
					: FileOverwriteEnum.Cancel;

			return returnValue;
		}
	}
}
