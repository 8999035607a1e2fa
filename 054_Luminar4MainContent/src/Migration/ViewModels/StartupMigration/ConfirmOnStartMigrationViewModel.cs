/*
 * Confirmation prompt shown at startup before a catalog migration. Besides the base confirm flow,
 * it offers creating a new catalog: the user picks a folder, and a non-empty path closes the
 * dialog with OpenedNewCatalog and that path. The Quit exit button ends the application instead of
 * returning a result.
 */
using System.Windows.Input;
using Common.Localizer.Helpers;
using Prism.Commands;
using Common.Infrastructure.Logics;
using Common.Infrastructure.DataModels.Migration;
using Common.Infrastructure.Enums.Migration;
using Luminar.DAM.Infrastructure.Interfaces;
using Luminar.DAM.Core.Managers;

namespace Luminar4.MainContent.Migration.ViewModels.StartupMigration
{
    internal class ConfirmOnStartMigrationViewModel : ConfirmMigrationViewModel
    {
        private readonly IDAMPathsProvider _pathsProvider;

        public override string Text =>
            TranslatorExtension.Translate("In order to open your Luminar 3 catalog, we'll need to update it to a newer version. Don't worry, your original catalog will remain unmodified.");

        public override string ExitButtonText =>
            TranslatorExtension.Translate("Quit");

        public ConfirmOnStartMigrationViewModel(IDAMPathsProvider pathsProvider, string caption, string oldCatalogFolderPath) : base(caption,
            oldCatalogFolderPath)
        {
            _pathsProvider = pathsProvider;
        }

        /// <summary>
        /// This is not an override, unlike CreateNewCommand in the failure view models, and a new
        /// command is built on every read.
        /// </summary>
        public ICommand CreateNewCommand => new DelegateCommand(OnCreateNew);

        private void OnCreateNew()
        {
            string catalogPath =  CatalogOperationsManager.CreateCatalogPathUsingFolderDialog(_pathsProvider);

            // A null or empty path leaves the dialog open with no result.
            if (!string.IsNullOrEmpty(catalogPath))
            {
                var result = new MigrationResult(MigrationStatus.OpenedNewCatalog, catalogPath);
                CloseDialog(result);
            }
        }

        protected override void OnExit()
        {
            // Quitting exits the application, whereas the open-catalog variant closes the dialog
            // with a Canceled result.
            ApplicationHelper.ForceExit();
        }
    }
}
