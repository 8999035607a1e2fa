/*
 * Backs a rename dialog for a preset: the view binds Name, the two command buttons and the
 * validation flag. RenameCommand is enabled only for non-blank names. When it runs, it asks the
 * presets service whether a user preset with that name already exists. On a clash it raises
 * IsRaiseValidationError and keeps the dialog open; otherwise it closes the window with a true
 * DialogResult. CloseCommand closes it with false.
 */
using System;
using System.Windows;
using Common.Core.Interfaces;
using Common.Infrastructure.Logics;
using Common.Localizer.Helpers;
using Common.MVVM;
using Prism.Commands;
using Unity;

namespace Common.PresetsList.ViewModels
{
    public class RenamePresetViewModel : ObservableItem
    {
        private readonly IPresetsService _presetsService;
        private string _name;
        private bool _isRaiseValidationError;
        private DelegateCommand<Window> _renameCommand, _closeCommand;

        [InjectionConstructor]
        public RenamePresetViewModel(IPresetsService presetsService)
        {
            _presetsService = presetsService
                ?? throw new ArgumentNullException(nameof(presetsService));
        }


        public string ErrorMessage => "This name is already taken".Translate();
        /// <summary>
        /// Dialog title and label text are chosen by the application flavour reported by
        /// ApplicationHelper, then translated.
        /// </summary>
        public string RenamePreset => ApplicationHelper.Instance.IsAurora ? "Rename Aurora HDR Look".Translate() : "Rename Luminar Look".Translate();
        public string NewPresetName => ApplicationHelper.Instance.IsAurora ? "New Aurora HDR Look Name:".Translate() : "New Luminar Look Name:".Translate();


        public string Name
        {
            get => _name;
            set
            {
                if (_name != value)
                {
                    _name = value;
                    RaisePropertyChanged(() => Name);
                    // Re-evaluates whether Rename is allowed as the name changes; the null check
                    // covers edits made before RenameCommand was first read and created.
                    _renameCommand?.RaiseCanExecuteChanged();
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
                    RaisePropertyChanged(() => IsRaiseValidationError);
                }
            }
        }

        /// <summary>
        /// Created lazily on first access and reused afterwards, so the same instance receives the
        /// CanExecuteChanged notifications.
        /// </summary>
        public DelegateCommand<Window> RenameCommand
            => _renameCommand
            ?? (_renameCommand = new DelegateCommand<Window>(RenameCommandExecute, RenameCommandCanExecute));

        public DelegateCommand<Window> CloseCommand
            => _closeCommand
            ?? (_closeCommand = new DelegateCommand<Window>(CloseCommandExecute));

        private void CloseCommandExecute(Window parentView)
            => CloseView(parentView, false);

        private void RenameCommandExecute(Window parentView)
        {
            // Cleared first so an error from a previous attempt disappears once the name is
            // accepted.
            IsRaiseValidationError = false;
            if (IsPresetExist(Name))
            {
                IsRaiseValidationError = true;
                return;
            }
            CloseView(parentView, true);
        }

        private bool RenameCommandCanExecute(Window parentView)
             => !string.IsNullOrWhiteSpace(Name);


        private void CloseView(Window view, bool isSucces = false)
        {
            // With no window passed the command does nothing.
            if (view == null)
                return;

            // The caller reads this DialogResult after ShowDialog returns; WPF throws if the
            // window was not shown as a dialog.
            view.DialogResult = isSucces;
            view.Close();
        }

        private bool IsPresetExist(string name)
        {
            // The clash test is left entirely to the presets service's user-preset check.
            if (_presetsService.IsUserPresetExist(name))
            {
                return true;
            }

            return false;
        }
    }
}
