/*
 * Holds the bindable state of the blur popup host and reacts to the model's callbacks. When a
 * popup control is published, ShowPopup stores it with its PopupInfo and turns IsPopupMode on.
 * When an action is selected, IsHidePopupTrigger is flipped. Each property raises a change
 * notification only when its value actually changes.
 */
using System.Windows.Controls;
using Prism.Commands;
using Common.MVVM;
using Common.BlurPopup.Models;
using Common.Infrastructure.Interfaces;
using Common.MVVM.Extensions;

namespace Common.BlurPopup.ViewModels
{
    public class BlurPopupViewModel : ObservableItem
    {
        private BlurPopupModel _model;

        //색션 Open/Close에 이용됨
        private bool _isHidePopupTrigger = false;
        public bool IsHidePopupTrigger
        {
            get => _isHidePopupTrigger;
            set
            {
                if (_isHidePopupTrigger != value)
                {
                    _isHidePopupTrigger = value;
                    RaisePropertyChanged(() => IsHidePopupTrigger);
                }
            }
        }

        UserControl _popupControl;
        public UserControl PopupControl
        {
            get { return _popupControl; }
            set
            {
                if (_popupControl != value)
                {
                    _popupControl = value;
                    RaisePropertyChanged(() => PopupControl);
                }
            }
        }

        bool _isPopupMode = false;
        public bool IsPopupMode
        {
            get { return _isPopupMode; }
            set
            {
                if (_isPopupMode != value)
                {
                    _isPopupMode = value;
                    RaisePropertyChanged(() => IsPopupMode);
                }
            }
        }

        IPopupInfo _popupInfo;
        public IPopupInfo PopupInfo
        {
            get { return _popupInfo; }
            set
            {
                if (_popupInfo != value)
                {
                    _popupInfo = value;
                    RaisePropertyChanged(() => PopupInfo);
                }
            }
        }

        DelegateCommand _popupOpenChangedCommand;
        /// <summary>
        /// The command is created on the first get and then cached, so every binding shares one
        /// instance.
        /// </summary>
        public DelegateCommand PopupOpenChangedCommand
        {
            get
            {
                if (_popupOpenChangedCommand == null)
                {
                    _popupOpenChangedCommand = new DelegateCommand(() => PopupOpenChangedCommandExecute());
                }

                return _popupOpenChangedCommand;
            }
        }

        public BlurPopupViewModel()
        {
            Init();
        }

        private void Init()
        {
            // This field keeps the model alive, which its weak Prism subscriptions depend on. The
            // model subscribes in its own constructor, so events arriving before the delegate
            // assignments below are ignored.
            _model = new BlurPopupModel();
            _model.ShowPopup = ShowPopup;
            _model.ActionSelected = ActionSelected;
        }

        //색션 실행
        private void ActionSelected()
        {
            ClosePopup();
        }

        /// <summary>
        /// Toggling instead of setting true means every close produces a property change, including
        /// repeated closes.
        /// </summary>
        private void ClosePopup()
        {
            //기존 타입과 반대 타입으로 변환
            IsHidePopupTrigger = !IsHidePopupTrigger;
        }

        private void ShowPopup(UserControl _control)
        {
            if (_control == null)
                return;

            // A UserControl that is not an EffectPopupControl makes this cast throw
            // InvalidCastException. A null control has already returned above.
            EffectPopupControl control = (EffectPopupControl)_control;

            PopupControl = _control;
            PopupInfo = control.PopupInfo;
            IsPopupMode = true;
        }

        //닫힘에 대한 처리
        private void PopupOpenChangedCommandExecute()
        {
            // While IsPopupMode is true the command does nothing. When it is false, the model
            // publishes the enable-changed event with a null control.
            if (IsPopupMode == false)
                _model.ClosedPopupEvent();
        }
    }
}
