/*
 * Declares the dialog factory. Its Create members return a picker that the caller shows: an
 * IDialog gives back one FileName, and an IOpenDialog can also give several through FileNames. Its
 * properties hold message boxes and dialogs ready for use. ShowConnectToDeviceDialog and
 * ShowStopCloudImportDialog display their dialog at once and answer with a bool.
 */
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Models;

namespace Common.Infrastructure.Interfaces.Dialogs
{
    /// <summary>
    /// Creates the app's file pickers and shows its modal dialogs.
    /// </summary>
    public interface IDialogCreator
    {
        IMessageBox MessageBox { get; }

        IFileOverwriteDialog FileOverwriteDialog { get; }

        IUpdateWindowsDialog UpdateWindowsDialog { get; }

        ICustomMessageBox CustomMessageBox { get; }

        ICustomMessageBox CustomInfoBox { get; }

        IDialog CreateSaveFileDialog(string filter, string initialFileName, string initialDirectory);

        /// <summary>
        /// Without the overwrite prompt the dialog lets an existing file be chosen silently; the
        /// caller asks about it.
        /// </summary>
        IDialog CreateSaveFileDialog(string filter, string initialFileName, string initialDirectory, bool overwritePrompt);

        IDialog CreateLoadDialog(string filter);

        IOpenDialog CreateOpenFileDialogWithAdditionalExtensions();

        IDialog CreateOpenFileDialog(string fileExtension);

        IOpenDialog CreateMultiFileDialog(string fileExtension);

        IDialog CreateOpenFileDialog();

        IOpenDialog CreateMultiOpenFileDialog(string extensionFilter);

        IOpenDialog CreateLutFileDialog();

        IDialog CreateOpenFileDialog(bool isTexture);

        /// <summary>
        /// The connection dialog takes a dialog creator as an argument, so any further dialogs it
        /// opens come from the creator the caller passes.
        /// </summary>
        bool ShowConnectToDeviceDialog(IDeviceModel deviceModel, IDispatcher dispatcher, IDialogCreator dialogCreator, bool isReconnection);

        void ShowUpdateDriversDialogs();

        void ConnectionLostDialog();

        bool ShowStopCloudImportDialog(string titleActionText, string infoMessage, string actionText);

        IFileOverwriteDialog CreateDuplicateAlertDialog(string fileName);
    }
}
