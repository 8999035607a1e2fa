/*
 * Runs the restore window on the WPF application's dispatcher, so callers on any thread can await
 * it. The view model is built on the UI thread from the paths provider, the catalog operations
 * manager and the catalog path, and its result is read after the modal window closes.
 */
using System.Threading.Tasks;
using System.Windows;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Structures.Dialog;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Infrastructure.Interfaces;
using Luminar.UI.ViewModels.Dialogs;
using Luminar.UI.Views.Dialogs;

namespace Luminar.UI.Dialogs
{
    /// <summary>
    /// Shows the restore-from-backup window for a catalogue that can't be opened and gives what the
    /// user chose there; closing the window chooses nothing.
    /// </summary>
    public class RestoreFromBackupDialog : IRestoreFromBackupDialog
    {
        private readonly IDAMPathsProvider _pathsProvider;
        private readonly CatalogOperationsManager _catalogOperationsManager;

        public RestoreFromBackupDialog(IDAMPathsProvider pathsProvider, CatalogOperationsManager catalogOperationsManager)
        {
            _pathsProvider = pathsProvider;
            _catalogOperationsManager = catalogOperationsManager;
        }

        public Task<RestoreFromBackupDialogResult> ShowAutoBackupDialogAsync(string catalogPath)
        {
            // InvokeAsync queues the delegate on the UI thread rather than running it inline. Its
            // Task completes with the delegate's return value once the dialog has been closed.
            return Application.Current.Dispatcher.InvokeAsync(() =>
            {
                var viewModel = new RestoreFromBackupViewModel(_pathsProvider, _catalogOperationsManager, catalogPath);
                new RestoreFromBackupDialogView(viewModel).ShowDialog();
                return viewModel.RestoreFromBackupDialogResult;
            }).Task;
        }
    }
}
