/*
 * Migration dialog used when a catalog is opened: the translated "Catalog Update" title becomes
 * the header text for every step, and the confirm and failure steps build their view models and
 * show them through the base class window. The catalog operations manager is kept only to pass to
 * the failure view model.
 */
using System.Threading.Tasks;
using Common.Infrastructure.DataModels.Migration;
using Common.Localizer.Helpers;
using Luminar.DAM.Core.Managers;
using Luminar4.MainContent.Migration.ViewModels.OpenCatalogMigration;

namespace Luminar4.MainContent.Migration
{
    public class OpenCatalogMigrationDialog : WindowMigrationDialog
    {
        private readonly CatalogOperationsManager _catalogOManager;

        public OpenCatalogMigrationDialog(CatalogOperationsManager catalogOperationsManager) : base(TranslatorExtension.Translate("Catalog Update"))
        {
            _catalogOManager = catalogOperationsManager;
        }

        public override Task<MigrationResult> ShowConfirmMigrationAsync(string oldFolderPath)
        {
            return ShowDialogAsync(new ConfirmOnOpenMigrationViewModel(TopText, oldFolderPath));
        }

        public override Task<MigrationResult> ShowMigrationFailedAsync()
        {
            // When a catalog is being opened, the failure dialog's button reads Cancel; the
            // startup variant uses Quit instead.
            var buttonText = TranslatorExtension.Translate(@"Cancel");
            return ShowDialogAsync(new FailedMigrationOpenCatalogViewModel(_catalogOManager, TopText, buttonText));
        }
    }
}
