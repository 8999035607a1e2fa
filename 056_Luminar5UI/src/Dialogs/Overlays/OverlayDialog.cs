/*
 * Builds the overlay removal confirmation and the failed-removal notice, translating every text,
 * and shows both through the shared dialog creator. Only the confirmation reports an answer back.
 */
namespace Luminar5.UI.Dialogs.Overlays
{
    using Common.Infrastructure.DataModels.Dialogs;
    using Common.Infrastructure.Enums.Dialogs;
    using Common.Infrastructure.Interfaces.Dialogs;
    using Common.Localizer.Helpers;
    using Core.Overlays.Dialogs;
    using DialogResult = Common.Infrastructure.Enums.Dialogs.DialogResult;

    /// <summary>
    /// The overlays' confirmation and error prompts, shown as the templates' are.
    /// </summary>
    internal class OverlayDialog : IOverlayDialog
    {
        private readonly IDialogCreator _dialogCreator;

        public OverlayDialog(IDialogCreator dialogCreator)
        {
            _dialogCreator = dialogCreator;
        }

        public bool DeleteDialog(string overlayName)
        {
            // The constructor is given OK, but the initializer then sets OKCancel, so the prompt
            // has both buttons and OK reads Remove. The overlay name, in quotes, becomes part of
            // the string passed to Translate.
            var messageBoxInfo = new MessageBoxInfo(TranslatorExtension.Translate("Confirm"), TranslatorExtension.Translate("Remove \"" + overlayName + "\"?"), CustomMessageBoxButton.OK)
            {
                Buttons = CustomMessageBoxButton.OKCancel,
                OkButtonText = TranslatorExtension.Translate("Remove")
            };

            // Only an OK result counts as consent; any other dialog result returns false.
            return _dialogCreator.CustomMessageBox.ShowDialog(messageBoxInfo) == DialogResult.OK;
        }

        public void SomethingWentWrongRemoveDialog()
        {
            var description = TranslatorExtension.Translate("Oops! Something went wrong. Your overlay can’t be removed.");
            // Shown with an empty title and only an OK button; the caller gets nothing back.
            _dialogCreator.MessageBox.Show(string.Empty, description, CustomMessageBoxButton.OK);
        }
    }
}
