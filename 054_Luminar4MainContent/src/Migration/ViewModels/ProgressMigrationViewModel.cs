/*
 * Progress dialog view model that holds the running migration task. ShowAsync finishes only when
 * that task does and then returns true. If the task faults, its exception is rethrown to whoever
 * awaits the dialog.
 */
using System.Threading.Tasks;
using Common.Infrastructure.Enums.Migration;
using Common.Localizer.Helpers;
using Common.MVVM;

namespace Luminar4.MainContent.Migration.ViewModels
{
    public class ProgressMigrationViewModel : ObservableItem, IDialogView<bool>
    {
        private readonly Task _migrateTask;

        public ProgressMigrationViewModel(Task migrateTask, string topText)
        {
            TopText = topText;
            _migrateTask = migrateTask;
        }

        public string TopText { get; }

        public string Caption => TranslatorExtension.Translate("Please wait...");
        public string Text => TranslatorExtension.Translate("Updating your catalog to <AppName>.");


        public async Task<bool> ShowAsync()
        {
           // ConfigureAwait(true) resumes on the captured context, normally the UI thread.
           await _migrateTask.ConfigureAwait(true);
           return true;
        }
    }
}
