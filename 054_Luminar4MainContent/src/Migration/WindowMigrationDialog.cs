/*
 * Base for the migration dialogs. It stores the header text shown in every step and implements the
 * success and progress steps, leaving the confirm and failure steps to subclasses. Every step goes
 * through ShowDialogAsync, which displays the view model in a StartupMigrationWindow and returns
 * the view model's result.
 */
using System.Threading.Tasks;
using Common.Infrastructure.DataModels.Migration;
using Common.Infrastructure.Interfaces.Migration;
using Luminar4.MainContent.Migration.MigrationWindows;
using Luminar4.MainContent.Migration.ViewModels;

namespace Luminar4.MainContent.Migration
{
    public abstract class WindowMigrationDialog: IMigrationDialog
    {
        protected readonly string TopText;

        protected WindowMigrationDialog(string topText)
        {
            TopText = topText;
        }

        public abstract Task<MigrationResult> ShowConfirmMigrationAsync(string oldFolderPath);

        public Task ShowMigrationSuccessAsync(string catalogFilePath)
        {
            return ShowDialogAsync(new SuccessMigrationViewModel(catalogFilePath, TopText));
        }

        public async Task ShowProgressAsync(Task migrateTask)
        {
            // small delay before showing a progress dialog that could be long
            await Task.Delay(600).ConfigureAwait(true);
            // If the migration finishes within the 600 ms, no progress window appears. The task is
            // still awaited, so any failure reaches the caller.
            if (!migrateTask.IsCompleted)
            {
                await ShowDialogAsync(new ProgressMigrationViewModel(migrateTask, TopText)).ConfigureAwait(true);
            }
            else
            {
                await migrateTask.ConfigureAwait(true);
            }
        }

        public abstract Task<MigrationResult> ShowMigrationFailedAsync();

        /// <summary>
        /// The field is static, so all subclasses share it.
        /// </summary>
        private static StartupMigrationWindow _startupMigrationWindow; 
        protected static async Task<T> ShowDialogAsync<T>(IDialogView<T> dialogViewModel)
        {
            _startupMigrationWindow ??= new StartupMigrationWindow();
            var result = await _startupMigrationWindow.ShowDialogAsync(dialogViewModel).ConfigureAwait(true);
            // Clearing the field after the dialog returns makes the next ShowDialogAsync build a
            // new window instead of reusing this one.
            _startupMigrationWindow = null;
            return result;

        }

    }
}
