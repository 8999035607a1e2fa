/*
 * Failure dialog for a migration started by opening a catalog. It exposes only an open-catalog
 * command and no create-new command. OnOpen runs the catalog manager's open dialog and closes this
 * dialog with a Success result only when that call reports success. Otherwise this dialog stays
 * open for another attempt.
 */
using System.Windows.Input;
using Prism.Commands;
using System.Threading.Tasks;
using Common.Infrastructure.DataModels.Migration;
using Common.Infrastructure.Enums.Migration;
using Luminar.DAM.Core.Managers;

namespace Luminar4.MainContent.Migration.ViewModels.OpenCatalogMigration
{
    public class FailedMigrationOpenCatalogViewModel : FailedMigrationViewModel
    {
        private readonly CatalogOperationsManager _catalogOperationsManager;

        public FailedMigrationOpenCatalogViewModel(CatalogOperationsManager catalogOperationsManager,
            string topText, string buttonText
        ) : base(topText, buttonText)
        {
            _catalogOperationsManager = catalogOperationsManager;
        }

        /// <summary>
        /// Returning null means no create-new command is exposed in this flow.
        /// </summary>
        public override ICommand CreateNewCommand => null;

        /// <summary>
        /// A new DelegateCommand is created each time the property is read.
        /// </summary>
        public override ICommand OpenCatalogCommand => new DelegateCommand(OnOpen);

        private async void OnOpen()
        {
            // OnOpen is async void, so the command invocation returns before the open dialog
            // finishes.
            bool succesful = await _catalogOperationsManager.OpenCatalogWithDialogAsync().ConfigureAwait(false);

            if (succesful)
            {
                // The path is null here, because the opened catalog is handled by
                // CatalogOperationsManager rather than carried in the result.
                var result = new MigrationResult(MigrationStatus.Success, null);
                CloseDialog(result);
            }
        }
    }
}
