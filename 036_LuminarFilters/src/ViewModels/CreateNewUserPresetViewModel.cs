/*
 * Runs a dialog that saves the current document's filter settings as a named user preset.
 * ShowWindow stores the document and presets service, then Reinit resets the bound state and opens
 * a new window bound to this instance. The create command is enabled only while the name holds
 * non-whitespace text, and UpdateNamePresetCommand makes it re-check that. On save, a name that is
 * already taken sets the validation flag and leaves the dialog open. Otherwise the name and DCP
 * choice go to the shared create-preset command, the window closes and the name is cleared.
 */
using System;
using System.Linq.Expressions;
using Common.Core.Interfaces;
using Common.Infrastructure.Mediators;
using Common.Localizer.Helpers;
using Common.MVVM;
using Luminar.Filters.Views;
using Prism.Commands;
using static Common.Localizer.Helpers.TranslatorExtension;

namespace Luminar.Filters.ViewModels
{
    public class CreateNewUserPresetViewModel : ObservableItem
    {
        private IImageDocument _document;
        private IPresetsService _presetsService;
        private CreateNewUserPresetWindow _newPresetWindow;

        private string _namePreset;
        private bool _isSaveDcpToPresetVisible;
        private bool _isSaveDcpToPreset;
        private bool _isRaiseValidationError;

        private static string DefaultNamePreset => string.Empty;

        #region Commands

        private DelegateCommand _createNewPresetCommand;

        public DelegateCommand CreateNewPresetCommand
        {
            // Created on first read, with CanSaveNewUserPreset as its enable condition.
            get { return _createNewPresetCommand ?? (_createNewPresetCommand = new DelegateCommand(SaveNewUserPreset, CanSaveNewUserPreset)); }
        }

        private DelegateCommand _updateNamePreset;

        public DelegateCommand UpdateNamePresetCommand
        {
            get { return _updateNamePreset ?? (_updateNamePreset = new DelegateCommand(UpdateNamePreset)); }
        }

        private DelegateCommand _closeCreateNewPresetWindowCommand;

        public DelegateCommand CloseCreateNewPresetWindowCommand
        {
            get { return _closeCreateNewPresetWindowCommand ?? (_closeCreateNewPresetWindowCommand = new DelegateCommand(HideCreateNewPresetWindow)); }
        }

        #endregion

        #region Localization

        public string WindowCaption => Translate("Save New Luminar Look");

        public string NameCaption => Translate("Luminar Look Name:");

        public string ErrorMessage => Translate("This name is already taken");

        #endregion

        public string NamePreset
        {
            get => _namePreset;
            set
            {
                if (_namePreset != value)
                {
                    _namePreset = value;
                    this.RaisePropertyChanged(() => NamePreset);
                }
            }
        }

        public bool IsSaveDcpToPresetVisible
        {
            get => _isSaveDcpToPresetVisible;
            set
            {
                if (_isSaveDcpToPresetVisible != value)
                {
                    _isSaveDcpToPresetVisible = value;
                    this.RaisePropertyChanged(() => IsSaveDcpToPresetVisible);
                }
            }
        }

        public bool IsSaveDcpToPreset
        {
            get => _isSaveDcpToPreset;
            set
            {
                if (_isSaveDcpToPreset != value)
                {
                    _isSaveDcpToPreset = value;
                    this.RaisePropertyChanged(() => IsSaveDcpToPreset);
                }
            }
        }

        public bool IsRaiseValidationError
        {
            get => _isRaiseValidationError;
            set
            {
                if (_isRaiseValidationError != value)
                {
                    _isRaiseValidationError = value;
                    this.RaisePropertyChanged(() => IsRaiseValidationError);
                }
            }
        }

        /// <summary>
        /// Must run before any command, since the commands use the service and window set up here;
        /// a null argument throws ArgumentNullException.
        /// </summary>
        internal void ShowWindow(IImageDocument document, IPresetsService service)
        {
            _document = document ?? throw new ArgumentNullException(nameof(document));
            _presetsService = service ?? throw new ArgumentNullException(nameof(service));
            Reinit();
        }

        private void Reinit()
        {
            // The DCP option is shown only when the current filters contain a DCP, and it is
            // switched on again each time the dialog opens.
            IsSaveDcpToPresetVisible = _presetsService.IsDcpPresentInCurrentFilters(_document);
            IsSaveDcpToPreset = true;

            // Raised on every opening so bound views read the translated captions again.
            this.RaisePropertyChanged(() => NameCaption);
            this.RaisePropertyChanged(() => WindowCaption);

            NamePreset = DefaultNamePreset;

            // Each opening builds a fresh window whose bindings point back to this view model.
            _newPresetWindow = new CreateNewUserPresetWindow
            {
                DataContext = this
            };

            _newPresetWindow.SetFocusToTextBox();
            _newPresetWindow.ShowCreateDialog();
        }

        private void UpdateNamePreset()
        {
            // Makes the create command ask CanSaveNewUserPreset again, so the save button follows
            // the typed name.
            _createNewPresetCommand.RaiseCanExecuteChanged();
        }

        private void HideCreateNewPresetWindow()
        {
            _newPresetWindow.Close();
            // Clears the name after closing, so the field holds no stale text once the dialog is
            // hidden.
            NamePreset = DefaultNamePreset;
        }

        private void SaveNewUserPreset()
        {
            // Clears any earlier error first, so a retry with a free name hides the message, while
            // a taken name turns it back on and returns without saving.
            IsRaiseValidationError = false;
            if (IsPresetExist(NamePreset))
            {
                IsRaiseValidationError = true;
                return;
            }

            // The payload is a tuple of the preset name and the DCP flag, in that order.
            CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().PresetsCommands.CreatePreset.Execute((NamePreset, IsSaveDcpToPreset));

            HideCreateNewPresetWindow();
        }

        private bool IsPresetExist(string presetName)
        {
            return _presetsService.IsUserPresetExist(presetName);
        }

        private bool CanSaveNewUserPreset()
        {
            // For example, "" or "   " disables saving, while "Warm" enables it.
            return !string.IsNullOrWhiteSpace(NamePreset);
        }
    }
}
