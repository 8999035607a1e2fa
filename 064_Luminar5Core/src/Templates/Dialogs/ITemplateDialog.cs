/*
 * Template dialogs: each bool method returns the user's answer. LoadTemplateCollectionDialog also
 * returns the chosen path, which may be null.
 */
namespace Luminar5.Core.Templates.Dialogs;

public interface ITemplateDialog
	{
		bool OverwriteDialog(string templateName);  

		bool DeleteDialog(string templateName);

		bool ApplyDialog();

		bool LoadTemplateCollectionDialog(out string? filePath);

		void SomethingWentWrongDialog();

		bool UpgradeDialog();
    }
