/*
 * Failure dialog for a migration attempted at startup. It exposes only a create-new command and no
 * open-catalog command. Creating a new catalog closes the dialog with OpenedNewCatalog and the
 * chosen path, and finishing the dialog exits the application.
 */
using System.Windows.Input;
using Prism.Commands;
using Common.Infrastructure.Logics;
using Common.Infrastructure.DataModels.Migration;
using Common.Infrastructure.Enums.Migration;
using Luminar.DAM.Infrastructure.Interfaces;
using Luminar.DAM.Core.Managers;

namespace Luminar4.MainContent.Migration.ViewModels.StartupMigration
{
    internal class FailedMigrationStartupViewModel : FailedMigrationViewModel
    {
        private readonly IDAMPathsProvider _pathsProvider;
        public FailedMigrationStartupViewModel(IDAMPathsProvider pathsProvider, string topText, string buttonText) : base(topText, buttonText)
        {
            _pathsProvider = pathsProvider;
        }

        public override ICommand CreateNewCommand => new DelegateCommand(OnCreateNew);

        /// <summary>
        /// Returning null means no open-catalog command is exposed in this flow.
        /// </summary>
        public override ICommand OpenCatalogCommand => null;

        /// <summary>
        /// This follows the same flow as ConfirmOnStartMigrationViewModel.OnCreateNew: a null or
        /// empty path from the folder dialog leaves the dialog open.
        /// </summary>
        protected void OnCreateNew()
        {
            string catalogPath =  CatalogOperationsManager.CreateCatalogPathUsingFolderDialog(_pathsProvider);

            if (!string.IsNullOrEmpty(catalogPath))
            {
                var result = new MigrationResult(MigrationStatus.OpenedNewCatalog, catalogPath);
                CloseDialog(result);
            }
        }

        protected override void OnFinish()
        {
            // Finishing ends the application rather than closing the dialog with a result.
            ApplicationHelper.ForceExit();
        }
    }
}
