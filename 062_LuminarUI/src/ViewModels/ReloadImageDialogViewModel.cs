/*
 * Shows a recovery dialog after processing an image fails, with a translated message that names
 * the failing file. The caller passes a dictionary that maps each dialog result to a button text
 * and a callback. Init copies each entry into a text property and a callback field, requires the
 * close-app and move-to-trash entries, and moves the default button to move-to-trash when no
 * remove-current entry is given. Each of the four commands receives the dialog Window, sets its
 * DialogResult to true, and then passes the failing image model to the matching callback.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;

using Common.Core.Interfaces;
using Common.Localizer.Helpers;
using Common.MVVM;

using Luminar.DAM.Core.Models;
using Luminar.UI.Enums;

using Prism.Commands;

namespace Luminar.UI.ViewModels
{
    public class ReloadImageDialogViewModel : ObservableItem
    {
        /// <summary>
        /// Only Init fills these callbacks from the dictionary. Init requires the close-app and
        /// move-to-trash callbacks; the two remove callbacks may be left null.
        /// </summary>
        private Action<IDAMImageModel> _removeSingleStepAction;
        private Action<IDAMImageModel> _removeAllStepsAction;
        private Action<IDAMImageModel> _moveImageToTrashAction;
        private Action<IDAMImageModel> _closeApplicationAction;

        /// <summary>
        /// Kept so each command handler can pass args.Model, the failing image, to the callback it
        /// chose.
        /// </summary>
        private IPropagateExceptionEventArgs<IDAMImageModel> _args;

        private string _message;
        private string _removeCurrentText;
        private string _removeAllText;
        private string _moveToTrashText;
        private string _closeAllText;

        /// <summary>
        /// Starts with remove-current as the default button. Init switches the default to
        /// move-to-trash when the dictionary has no remove-current callback.
        /// </summary>
        private bool _isRemoveCurrentDefault = true;
        private bool _isMoveToTrashDefault;

        public ReloadImageDialogViewModel(IPropagateExceptionEventArgs<IDAMImageModel> args,
                                          Dictionary<ReloadDialogResultEnum, (string text, Action<IDAMImageModel> action)> resultActions)
        {
            if (resultActions == null)
            {
                throw new ArgumentNullException(nameof(resultActions));
            }

            _args = args;
            // The message has four parts: a translated heading, a newline, the file name from
            // args, a newline, and a translated question.
            Message = new StringBuilder(TranslatorExtension.Translate("Something bad happened while processing image: "))
                .Append(Environment.NewLine)
                .Append(args.FileName)
                .Append(Environment.NewLine)
                .Append(TranslatorExtension.Translate("Try to recover it back to normal?"))
                .ToString();
            // Init can throw ArgumentException, so a dictionary without the close-app or
            // move-to-trash entry stops construction here.
            Init(resultActions);
        }

        public string Message
        {
            get => _message;

            set
            {
                // The equality check stops PropertyChanged from being raised when the same text is
                // assigned again.
                if (_message != value)
                {
                    _message = value;
                    RaisePropertyChanged(nameof(Message));
                }
            }
        }

        public bool IsRemoveCurrentDefault
        {
            get => _isRemoveCurrentDefault;

            set => SetProperty(ref _isRemoveCurrentDefault, value);
        }

        public bool IsMoveToTrashDefault
        {
            get => _isMoveToTrashDefault;

            set => SetProperty(ref _isMoveToTrashDefault, value);
        }

        public string RemoveCurrentText
        {
            get => _removeCurrentText;

            set => SetProperty(ref _removeCurrentText, value);
        }

        public string RemoveAllText
        {
            get => _removeAllText;

            set => SetProperty(ref _removeAllText, value);
        }

        public string MoveToTrashText
        {
            get => _moveToTrashText;

            set => SetProperty(ref _moveToTrashText, value);
        }

        public string CloseAllText
        {
            get => _closeAllText;

            set => SetProperty(ref _closeAllText, value);
        }

        private DelegateCommand<Window> _removeCurrentStepAndReload;

        /// <summary>
        /// Each command is created on first read and then cached, so every binding gets the same
        /// instance. The command parameter is the dialog Window.
        /// </summary>
        public DelegateCommand<Window> RemoveCurrentStepAndReloadCommand =>
            _removeCurrentStepAndReload ??= new DelegateCommand<Window>(RemoveCurrentState);

        private DelegateCommand<Window> _removeAllStatesAndReload;

        public DelegateCommand<Window> RemoveAllStatesAndReloadCommand =>
            _removeAllStatesAndReload ??= new DelegateCommand<Window>(RemoveAllStates);

        private DelegateCommand<Window> _closeApp;

        public DelegateCommand<Window> CloseAppCommand =>
            _closeApp ??= new DelegateCommand<Window>(CloseApplication);

        private DelegateCommand<Window> _moveImageToTrash;

        public DelegateCommand<Window> MoveToTrashCommand =>
            _moveImageToTrash ??= new DelegateCommand<Window>(MoveImageToTrash);

        /// <summary>
        /// Because the keys are dictionary keys, each result is seen at most once. Enum values that
        /// match none of the four cases are ignored, since the switch has no default branch.
        /// </summary>
        private void Init(Dictionary<ReloadDialogResultEnum, (string text, Action<IDAMImageModel> action)> actions)
        {
            foreach (var action in actions)
            {
                switch (action.Key)
                {
                    case ReloadDialogResultEnum.CloseApp:
                        CloseAllText = action.Value.text;
                        _closeApplicationAction = action.Value.action;
                        break;
                    case ReloadDialogResultEnum.MoveImageToTrash:
                        MoveToTrashText = action.Value.text;
                        _moveImageToTrashAction = action.Value.action;
                        break;
                    case ReloadDialogResultEnum.RemoveAllStates:
                        RemoveAllText = action.Value.text;
                        _removeAllStepsAction = action.Value.action;
                        break;
                    case ReloadDialogResultEnum.RemoveCurrentState:
                        RemoveCurrentText = action.Value.text;
                        _removeSingleStepAction = action.Value.action;
                        break;
                }
            }

            // A missing close-app or missing move-to-trash callback throws an ArgumentException
            // whose message is the parameter name.
            if (_closeApplicationAction == null)
            {
                throw new ArgumentException(nameof(actions));
            }

            if (_moveImageToTrashAction == null)
            {
                throw new ArgumentException(nameof(actions));
            }

            // With no remove-current option, default focus moves to move-to-trash. For example, a
            // dictionary with only CloseApp and MoveImageToTrash sets IsRemoveCurrentDefault to
            // false and IsMoveToTrashDefault to true.
            if (_removeSingleStepAction == null)
            {
                IsRemoveCurrentDefault = false;
                IsMoveToTrashDefault = true;
            }
        }

        /// <summary>
        /// In WPF, setting DialogResult on a window shown with ShowDialog closes it and makes
        /// ShowDialog return true. The callback runs after that assignment. All four handlers
        /// follow this same order.
        /// </summary>
        private void RemoveCurrentState(Window window)
        {
            window.DialogResult = true;
            _removeSingleStepAction.Invoke(_args.Model);
        }

        private void RemoveAllStates(Window window)
        {
            window.DialogResult = true;
            _removeAllStepsAction.Invoke(_args.Model);
        }

        private void MoveImageToTrash(Window window)
        {
            window.DialogResult = true;
            _moveImageToTrashAction.Invoke(_args.Model);
        }

        private void CloseApplication(Window window)
        {
            window.DialogResult = true;
            _closeApplicationAction.Invoke(_args.Model);
        }
    }
}
