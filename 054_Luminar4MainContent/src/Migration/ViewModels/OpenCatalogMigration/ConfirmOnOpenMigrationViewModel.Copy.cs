/*
 * Confirmation prompt shown before migrating a catalog that is being opened. It supplies the
 * translated explanation text and a Cancel exit button, and the exit action closes the dialog with
 * a Canceled migration result instead of quitting the application.
 */
using Common.Localizer.Helpers;
using Common.Infrastructure.DataModels.Migration;
using Common.Infrastructure.Enums.Migration;

namespace Luminar4.MainContent.Migration.ViewModels.OpenCatalogMigration
{
    internal class ConfirmOnOpenMigrationViewModel : ConfirmMigrationViewModel
    {
        public override string Text =>
            TranslatorExtension.Translate("The catalog you're trying to access was created for Luminar 3. We'll update it to the current <AppName> version. Don’t worry, your original catalog will remain unmodified.");

        public override string ExitButtonText =>
            TranslatorExtension.Translate("Cancel");

        public ConfirmOnOpenMigrationViewModel(string topText, string oldCatalogFolderPath) : base(topText, oldCatalogFolderPath)
        {
        }

        protected override void OnExit()
        {
            // The path is an empty string because cancelling selects no catalog.
            var result = new MigrationResult(MigrationStatus.Canceled, "");
            CloseDialog(result);
        }
    }
}
