/*
 * Shows the confirmation, upsell, error and file-open prompts used for presets, each as a blocking
 * call that returns a yes/no result. Message prompts go through the injected dialog creator, using
 * either its plain message box or its custom one configured by a MessageBoxInfo. Their texts are
 * passed through the translator before display. The open-file prompt is a Windows Forms dialog
 * built once from the collection extension in the app settings and reused on later calls.
 */
namespace Luminar5.UI.Dialogs.Templates
{
    using Common.Infrastructure.DataModels.Dialogs;
    using Common.Infrastructure.Enums.Dialogs;
    using Common.Infrastructure.Extensions;
    using Common.Infrastructure.Interfaces;
    using Common.Infrastructure.Interfaces.Dialogs;
    using Common.Localizer.Helpers;
    using Core.Templates.Dialogs;
    using System.Windows.Forms;
    using Luminar.UI.Dialogs;
    using DialogResult = Common.Infrastructure.Enums.Dialogs.DialogResult;

    internal class TemplateDialog : ITemplateDialog
    {
        /// <summary>
        /// Created lazily on first use by GetLoadTemplateCollectionDialog and kept for the lifetime
        /// of this instance, so later calls reuse the same dialog object.
        /// </summary>
        private OpenFileDialog _openFileDialog;

        private readonly IAppSettings _appSettings;
        private readonly IDialogCreator _dialogCreator;

        public TemplateDialog(IAppSettings appSettings, IDialogCreator dialogCreator)
        {
            _appSettings = appSettings;
            _dialogCreator = dialogCreator;
        }

        public bool OverwriteDialog(string templateName)
        {
            // The template name is joined into the sentence before translation, so the whole text
            // including the name is what gets looked up. Only a Yes answer counts as consent; any
            // other result returns false.
            var dialogResult = _dialogCreator.MessageBox.Show(TranslatorExtension.Translate("Confirm"), TranslatorExtension.Translate(templateName + " preset already exists. \n\nDo you want to overwrite it?"), CustomMessageBoxButton.YesNo);
            return dialogResult == DialogResult.Yes;
        }

        public bool DeleteDialog(string templateName)
        {
            // Constructed with OK, then the initializer replaces Buttons with OKCancel and
            // relabels the OK button.
            var messageBoxInfo = new MessageBoxInfo(TranslatorExtension.Translate("Confirm"), TranslatorExtension.Translate("Remove \"" + templateName + "\"?"), CustomMessageBoxButton.OK)
            {
                Buttons = CustomMessageBoxButton.OKCancel,
                OkButtonText = TranslatorExtension.Translate("Remove")
            };

            var dialogResult = _dialogCreator.CustomMessageBox.ShowDialog(messageBoxInfo);
            return dialogResult == DialogResult.OK;
        }

        public bool ApplyDialog()
        {
            var messageBoxInfo = new MessageBoxInfo(
                TranslatorExtension.Translate("Confirm"),
                TranslatorExtension.Translate("Applying the selected Preset will remove all your previous Edits on this photo. \nThis can't be undone. Are you sure?"),
                CustomMessageBoxButton.OK)
            {
                Buttons = CustomMessageBoxButton.OKCancel,
                OkButtonText = TranslatorExtension.Translate("Apply Preset")
            };

            var dialogResult = _dialogCreator.CustomMessageBox.ShowDialog(messageBoxInfo);
            return dialogResult == DialogResult.OK;
        }

        public bool UpgradeDialog()
        {
            var messageBoxInfo = new MessageBoxInfo(
                TranslatorExtension.Translate("Upgrade to use this and other Presets"),
                TranslatorExtension.Translate("Upgrade now to use this and other features without limits"),
                CustomMessageBoxButton.OK)
            {
                Buttons = CustomMessageBoxButton.OKCancel,
                OkButtonText = TranslatorExtension.Translate("Upgrade"),
                CancelButtonText = TranslatorExtension.Translate("No")
            };

            // Returns true only when the OK button, relabelled Upgrade, is chosen.
            var dialogResult = _dialogCreator.CustomMessageBox.ShowDialog(messageBoxInfo);
            return dialogResult == DialogResult.OK;
        }

        public bool LoadTemplateCollectionDialog(out string filePath)
        {
            var openFileDialog = GetLoadTemplateCollectionDialog();
            var dialogResult = openFileDialog.ShowDialog();
            // FileName is copied out even when the user cancels, so callers must check the return
            // value before using it.
            filePath = openFileDialog.FileName;
            return dialogResult == System.Windows.Forms.DialogResult.OK;
        }

        public void SomethingWentWrongDialog()
        {
            var description = TranslatorExtension.Translate("Oops! Something went wrong. Your preset can’t be saved.");
            // Shown with an empty title and the result discarded; it only informs.
            _dialogCreator.MessageBox.Show(string.Empty, description, CustomMessageBoxButton.OK);
        }

        private OpenFileDialog GetLoadTemplateCollectionDialog()
        {
            return _openFileDialog ?? (_openFileDialog = CreateLoadTemplateCollectionDialog());
        }

        private OpenFileDialog CreateLoadTemplateCollectionDialog()
        {
            // The filter lists just the single extension from settings, with an empty description.
            return FileDialogHelper.CreateMultiOpenFileDialog(
                FileDialogHelper.GetMultiExtensionsFilter(string.Empty, _appSettings.TemplateCollectionExtension.ToSingleItemList()));
        }
    }
}
