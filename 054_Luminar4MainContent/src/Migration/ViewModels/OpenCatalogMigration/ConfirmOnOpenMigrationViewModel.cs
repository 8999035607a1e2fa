/*
 * View model for the confirmation dialog shown when opening a Luminar 3 catalog that needs
 * migrating. It overrides the base prompt text, labels the exit button Cancel, and closes the
 * dialog with a canceled result on exit.
 */
using Common.Infrastructure;
using Common.Infrastructure.DataModels.Migration;
using Common.Infrastructure.Enums.Migration;
using Common.Localizer.Helpers;

namespace Luminar4.MainContent.Migration.ViewModels.OpenCatalogMigration {
	internal class ConfirmOnOpenMigrationViewModel: ConfirmMigrationViewModel {
		public override string Text {
			get { return "The catalog you're trying to access was created for Luminar 3. We'll update it to the current <AppName> version. Don’t worry, your original catalog will remain unmodified.".Translate(); }
		}
		public override string ExitButtonText {
			get { return "Cancel".Translate(); }
		}

		/// <summary>
		/// Both arguments pass unchanged to the base constructor; this class adds no state of its
		/// own.
		/// </summary>
		public ConfirmOnOpenMigrationViewModel(string topText, string oldCatalogFolderPath) : base(topText, oldCatalogFolderPath) {
		}

		protected override void OnExit() {
			var res = new MigrationResult(MigrationStatus.OperationCanceled, "");
			CloseDialog(res);
		}
	}
}
