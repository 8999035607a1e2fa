/*
 * Confirmation dialog logic shared by the startup and open-catalog variants. The migrate command
 * works out a target folder for the new catalog and closes the dialog with a DialogOk result.
 * Subclasses supply the text, the exit button label and the exit action.
 */
using System.IO;
using System.Windows.Input;
using Common.Core.Helpers;
using Common.Files.Helpers;
using Common.Infrastructure.DataModels.Migration;
using Common.Infrastructure.Enums.Migration;
using Luminar.DAM.Core.Managers;
using Prism.Commands;

namespace Luminar4.MainContent.Migration.ViewModels
{
    public abstract class ConfirmMigrationViewModel : BaseDialogViewModel<MigrationResult>
    {
        private readonly string _oldCatalogFolderPath;
        private ICommand _command;

        protected ConfirmMigrationViewModel(string caption, string oldCatalogFolderPath)
        {
            _oldCatalogFolderPath = oldCatalogFolderPath;
            Caption = caption;
        }

        /// <summary>
        /// The command is created on first read and cached.
        /// </summary>
        public ICommand MigrateCommand => _command ??= new DelegateCommand(OnMigrate);

        public abstract string Text { get; }
        public abstract string ExitButtonText { get; }

        public string Caption { get; }

        /// <summary>
        /// Unlike MigrateCommand, this builds a new command object on every read.
        /// </summary>
        public ICommand ExitCommand => new DelegateCommand(OnExit);


        /// <summary>
        /// The target is the old folder plus "-4", so C:\Photos\Catalog becomes
        /// C:\Photos\Catalog-4. If that folder already exists, the user picks a location in a
        /// folder dialog. The dialog is seeded with the old folder's parent and a name taken from
        /// NextAvailableDirectoryPath.
        /// </summary>
        private void OnMigrate()
        {
            var newCatalogFolderPath = GetNewCatalogFolderPath(_oldCatalogFolderPath);
            bool isDirectoryExist = Directory.Exists(newCatalogFolderPath);
            MigrationResult migrationResult;
            if (isDirectoryExist)
            {
                var parentDir = Path.GetDirectoryName(_oldCatalogFolderPath);
                var newCatalogPath = CatalogOperationsManager.CreateCatalogPathUsingFolderDialog(Path.GetFileName(DirectoryOperationsHelper.NextAvailableDirectoryPath(newCatalogFolderPath)), parentDir);
                if (string.IsNullOrEmpty(newCatalogPath))
                {
                    // An empty or null path means no location was picked, so the dialog stays open
                    // and its task stays incomplete.
                    return;
                }
                // Only the directory part of the picked catalog path is reported as the migration
                // target.
                var directory = Path.GetDirectoryName(newCatalogPath);
                migrationResult = new MigrationResult(MigrationStatus.DialogOk, directory);

            }
            else
            {
                migrationResult = new MigrationResult(MigrationStatus.DialogOk, newCatalogFolderPath);
            }

            CloseDialog(migrationResult);
        }

        private string GetNewCatalogFolderPath(string oldCatalogFolderPath)
        {
            return oldCatalogFolderPath + "-4";
        }

        protected abstract void OnExit();

    }
}
