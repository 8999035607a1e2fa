/*
 * Drives the recovery dialog shown after an image failure. The caller passes the failure args and
 * a map from each choice to a translated label and an action. Init copies these into the label
 * properties and private action fields. Each command closes the dialog window with a true result,
 * then runs its action on the failed image's model. Close and move-to-trash are required; when no
 * undo action is given, move-to-trash becomes the default choice instead of undo.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using Common.Core.Interfaces;
using Common.Localizer.Helpers;
using Common.MVVM;
using Luminar.DAM.Core.Models;
using Luminar.MainContent.Enums;
using Prism.Commands;

namespace Luminar4.MainContent.ViewModels
    {
    public class ReloadImageDialogViewModel : ObservableItem
        {
        #region Fields

        private Action<IDAMImageModel> _removeSingleStepAction;
        private Action<IDAMImageModel> _removeAllStepsAction;
        private Action<IDAMImageModel> _moveImageToTrashAction;
        private Action<IDAMImageModel> _closeApplicationAction;

        /// <summary>
        /// Kept so every command can pass the failed image's model to its action.
        /// </summary>
        private IPropagateExceptionEventArgs<IDAMImageModel> _args;
        private string _message;
        /// <summary>
        /// Undo is the default choice unless Init finds no single-step action.
        /// </summary>
        private bool _isRemoveCurrentDefault = true;
        private string _removeCurrentText;
        private string _removeAllText;
        private string _moveToTrashText;
        private string _closeAllText;
        private bool _isMoveToTrashDefault;
        #endregion

        #region Properties
        public string Message
            {
            get => _message;
            set
                {
                if (_message != value)
                    {
                    _message = value;
                    RaisePropertyChanged();
                    }
                }
            }

        /// <summary>
        /// This setter and the ones below notify on every set, even when the value is unchanged.
        /// </summary>
        public bool IsRemoveCurrentDefault
            {
            get => _isRemoveCurrentDefault;
            set
                {
                _isRemoveCurrentDefault = value;
                RaisePropertyChanged();
                }
            }

        public bool IsMoveToTrashDefault
            {
            get => _isMoveToTrashDefault;
            set
                {
                _isMoveToTrashDefault = value;
                RaisePropertyChanged();
                }
            }

        public string RemoveCurrentText
            {
            get => _removeCurrentText;
            set
                {
                _removeCurrentText = value;
                RaisePropertyChanged();
                }
            }

        public string RemoveAllText
            {
            get => _removeAllText;
            set
                {
                _removeAllText = value;
                RaisePropertyChanged();
                }
            }

        public string MoveToTrashText
            {
            get => _moveToTrashText;
            set
                {
                _moveToTrashText = value;
                RaisePropertyChanged();
                }
            }

        public string CloseAllText
            {
            get => _closeAllText;
            set
                {
                _closeAllText = value;
                RaisePropertyChanged();
                }
            }

        #endregion

        #region Commands

        private DelegateCommand<Window> _removeCurrentStepAndReload;
        private DelegateCommand<Window> _removeAllStatesAndReload;
        private DelegateCommand<Window> _moveImageToTrash;
        private DelegateCommand<Window> _closeApp;

        /// <summary>
        /// Each command is created on first access and then reused. The dialog window is passed as
        /// the command parameter so the handler can close it.
        /// </summary>
        public DelegateCommand<Window> RemoveCurrentStepAndReloadCommand =>
            _removeCurrentStepAndReload ?? (_removeCurrentStepAndReload = new DelegateCommand<Window>(RemoveCurrentState));

        public DelegateCommand<Window> RemoveAllStatesAndReloadCommand =>
            _removeAllStatesAndReload ?? (_removeAllStatesAndReload = new DelegateCommand<Window>(RemoveAllStates));

        public DelegateCommand<Window> CloseAppCommand =>
            _closeApp ?? (_closeApp = new DelegateCommand<Window>(CloseApplication));

        public DelegateCommand<Window> MoveToTrashCommand =>
            _moveImageToTrash ?? (_moveImageToTrash = new DelegateCommand<Window>(MoveImageToTrash));



        /// <summary>
        /// A null resultActions throws ArgumentNullException. args is read for its file name, so
        /// the caller must also supply it.
        /// </summary>
        internal ReloadImageDialogViewModel(IPropagateExceptionEventArgs<IDAMImageModel> args,
                                            Dictionary<ReloadDialogResultEnum, (string, Action<IDAMImageModel>)> resultActions)
            {
            if (resultActions == null) throw new ArgumentNullException(nameof(resultActions));
            _args = args;
            // The message has three lines: the translated heading, the failing file name, then the
            // translated question. Example: for a file a.jpg, a.jpg sits alone on the middle line.
            Message = new StringBuilder("Something bad happened while processing image: ".Translate()).Append(
                                                                                                              Environment
                                                                                                                  .NewLine)
                                                                                                      .Append(args.FileName)
                                                                                                      .Append(Environment.NewLine)
                                                                                                      .Append(
                                                                                                              "Try to recover it back to normal?"
                                                                                                                  .Translate())
                                                                                                      .ToString();
            Init(resultActions);
            }
        #endregion


        #region Private Methods

        /// <summary>
        /// Each key fills one label and one action. A dictionary cannot hold duplicate keys, so
        /// each slot is set at most once. Keys outside the four cases are ignored.
        /// </summary>
        private void Init(Dictionary<ReloadDialogResultEnum, (string, Action<IDAMImageModel>)> actions)
            {
            foreach (var (key, value) in actions)
                {
                switch (key)
                    {
                    case ReloadDialogResultEnum.CloseApp:
                        {
                        CloseAllText = value.Item1;
                        _closeApplicationAction = value.Item2;
                        }
                        break;
                    case ReloadDialogResultEnum.MoveImageToTrash:
                        {
                        MoveToTrashText = value.Item1;
                        _moveImageToTrashAction = value.Item2;
                        }
                        break;
                    case ReloadDialogResultEnum.RemoveAllStates:
                        {
                        RemoveAllText = value.Item1;
                        _removeAllStepsAction = value.Item2;
                        }
                        break;
                    case ReloadDialogResultEnum.RemoveCurrentState:
                        {
                        RemoveCurrentText = value.Item1;
                        _removeSingleStepAction = value.Item2;
                        }
                        break;
                    }
                }

            // Close and move-to-trash actions must be supplied; a missing one throws
            // ArgumentException after the loop.
            if (_closeApplicationAction == null)
                throw new ArgumentException(nameof(actions));
            if (_moveImageToTrashAction == null)
                throw new ArgumentException(nameof(actions));
            // A missing single-step action, as in the image-load failure case, moves the default
            // from undo to move-to-trash.
            if (_removeSingleStepAction == null)
                {
                IsRemoveCurrentDefault = false;
                IsMoveToTrashDefault = true;
                }
            }

        /// <summary>
        /// Setting DialogResult on a window shown with ShowDialog closes it; the stored action then
        /// runs with the failed model.
        /// </summary>
        private void RemoveCurrentState(Window window)
            {
            window.DialogResult = true;
            _removeSingleStepAction(_args.Model);
            }

        private void RemoveAllStates(Window window)
            {
            window.DialogResult = true;
            _removeAllStepsAction(_args.Model);
            }

        private void MoveImageToTrash(Window window)
            {
            window.DialogResult = true;
            _moveImageToTrashAction(_args.Model);
            }

        private void CloseApplication(Window window)
            {
            window.DialogResult = true;
            _closeApplicationAction(_args.Model);
            }
        #endregion
        }
    }
