/*
 * Migration dialog used at startup: the translated welcome title becomes the header text for every
 * step it shows. The paths provider is passed to both the confirm and failure view models, which
 * are shown through the base class window.
 */
using System.Threading.Tasks;
using Common.Infrastructure.DataModels.Migration;
using Common.Localizer.Helpers;
using Luminar.DAM.Infrastructure.Interfaces;
using Luminar4.MainContent.Migration.ViewModels.StartupMigration;

namespace Luminar4.MainContent.Migration
{
    public class StartupMigrationDialog : WindowMigrationDialog
    {
        private readonly IDAMPathsProvider _pathsProvider;

        public StartupMigrationDialog(IDAMPathsProvider pathsProvider) : base(TranslatorExtension.Translate("Welcome to <AppName>"))
        {
            _pathsProvider = pathsProvider;
        }

        public override Task<MigrationResult> ShowConfirmMigrationAsync(string oldFolderPath)
        {
            return ShowDialogAsync(new ConfirmOnStartMigrationViewModel(_pathsProvider, TopText, oldFolderPath));
        }

        public override Task<MigrationResult> ShowMigrationFailedAsync()
        {
            // At startup the failure button is labelled Quit, while the open-catalog variant uses
            // Cancel.
            var buttonText = TranslatorExtension.Translate(@"Quit");
            return ShowDialogAsync(new FailedMigrationStartupViewModel(_pathsProvider, TopText, buttonText));
        }
    }
}
