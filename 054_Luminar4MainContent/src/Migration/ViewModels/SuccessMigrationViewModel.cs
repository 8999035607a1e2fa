/*
 * Success dialog view model that displays where the new catalog is located. Its start-using
 * command closes the dialog with true, which completes the task returned by ShowAsync.
 */
using System.Windows.Input;
using Common.Localizer.Helpers;
using Prism.Commands;

namespace Luminar4.MainContent.Migration.ViewModels
{
    public class SuccessMigrationViewModel : BaseDialogViewModel<bool>
    {
        private ICommand _command;

        public string Caption => TranslatorExtension.Translate("Update successfully completed");
        public string Text => TranslatorExtension.Translate("Your new <AppName> catalog is located here:");
        public string TopText { get; }
        public string CatalogPath { get; }

        /// <summary>
        /// The command is created on first read and cached.
        /// </summary>
        public ICommand StartUsingCommand => _command ??= new DelegateCommand(OnStartUsingCommand);

        public SuccessMigrationViewModel(string catalogFilePath, string topText)
        {
            TopText = topText;
            CatalogPath = catalogFilePath;
        }

        private void OnStartUsingCommand()
        {
            CloseDialog(true);
        }
    }
}
