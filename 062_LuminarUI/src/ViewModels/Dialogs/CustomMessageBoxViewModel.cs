/*
 * View model behind the custom message box. Show fills it from a MessageBoxInfo after resetting
 * it, so a reused instance starts with all buttons hidden and the default translated texts. Each
 * button command runs the caller's optional callback, if any, and then raises CloseRequest with
 * the matching MessageBoxResult, leaving closing to whoever subscribes. The link command opens
 * Link and then runs the link callback without closing the box. CustomMessageBoxClosedEventArgs
 * holds a result and a checkbox state.
 */
using System;
using System.Windows;
using Common.Infrastructure.DataModels.Dialogs;

using Common.Infrastructure.Logics;
using Common.MVVM;
using Common.Localizer.Helpers;
using Prism.Commands;

namespace Luminar.UI.ViewModels.Dialogs
{
    public class CustomMessageBoxViewModel : ObservableItem
    {
        private bool _isOkButtonVisible;
        private bool _isYesButtonVisible;
        private bool _isNoButtonVisible;
        private bool _isCancelButtonVisible;

        private bool _showCheckbox;
        private bool _isCheckboxChecked;
        private string _caption;
        private string _content;
        private string _information;
        private string _link;
        private string _linkText;
        private string _checkboxText;
        private string _okButtonText;
        private string _yesButtonText;
        private string _noButtonText;
        private string _cancelButtonText;

        private DelegateCommand _okButtonCommand;
        private DelegateCommand _yesButtonCommand;
        private DelegateCommand _noButtonCommand;
        private DelegateCommand _cancelButtonCommand;
        private DelegateCommand _closeWindowCommand;
        private DelegateCommand _requestNavigateCommand;

        /// <summary>
        /// Caller callbacks taken from MessageBoxInfo. The No button has no callback and only
        /// reports its result.
        /// </summary>
        private Action _okCommand;
        private Action _yesCommand;
        private Action _cancelCommand;
        private Action _linkCommand;

        /// <summary>
        /// Resetting here means button, link and checkbox texts are translated defaults even before
        /// the first Show.
        /// </summary>
        public CustomMessageBoxViewModel()
        {
            ResetDialog();
        }

        /// <summary>
        /// Raised once per button press or window close, with this instance as sender. This class
        /// never closes anything itself.
        /// </summary>
        public event EventHandler<MessageBoxResult> CloseRequest;

        public bool IsOkButtonVisible
        {
            get => _isOkButtonVisible;
            set => SetProperty(ref _isOkButtonVisible, value);
        }

        public bool IsYesButtonVisible
        {
            get => _isYesButtonVisible;
            set => SetProperty(ref _isYesButtonVisible, value);
        }

        public bool IsNoButtonVisible
        {
            get => _isNoButtonVisible;
            set => SetProperty(ref _isNoButtonVisible, value);
        }

        public bool IsCancelButtonVisible
        {
            get => _isCancelButtonVisible;
            set => SetProperty(ref _isCancelButtonVisible, value);
        }

        public string Caption
        {
            get => _caption;
            set => SetProperty(ref _caption, value);
        }

        public string Content
        {
            get => _content;
            set => SetProperty(ref _content, value);
        }

        public string Information
        {
            get => _information;
            set => SetProperty(ref _information, value);
        }

        public string Link
        {
            get => _link;
            set => SetProperty(ref _link, value);
        }

        public string LinkText
        {
            get => _linkText;
            set => SetProperty(ref _linkText, value);
        }

        public string CheckboxText
        {
            get => _checkboxText;
            set => SetProperty(ref _checkboxText, value);
        }

        public string OkButtonText
        {
            get => _okButtonText;
            set => SetProperty(ref _okButtonText, value);
        }

        public string YesButtonText
        {
            get => _yesButtonText;
            set => SetProperty(ref _yesButtonText, value);
        }

        public string NoButtonText
        {
            get => _noButtonText;
            set => SetProperty(ref _noButtonText, value);
        }

        public string CancelButtonText
        {
            get => _cancelButtonText;
            set => SetProperty(ref _cancelButtonText, value);
        }

        public bool ShowCheckbox
        {
            get => _showCheckbox;
            set => SetProperty(ref _showCheckbox, value);
        }

        public bool IsCheckboxChecked
        {
            get => _isCheckboxChecked;
            set => SetProperty(ref _isCheckboxChecked, value);
        }

        /// <summary>
        /// Computed on each read; null and "" both give false.
        /// </summary>
        public bool HasCaption => Caption?.Length > 0;
        public bool HasLink => Link?.Length > 0;

        public DelegateCommand OkButtonCommand => _okButtonCommand ??
            (_okButtonCommand = new DelegateCommand(OkButtonCommandExecute));

        public DelegateCommand YesButtonCommand => _yesButtonCommand ??
            (_yesButtonCommand = new DelegateCommand(YesButtonCommandExecute));

        public DelegateCommand NoButtonCommand => _noButtonCommand ??
            (_noButtonCommand = new DelegateCommand(NoButtonCommandExecute));

        public DelegateCommand CancelButtonCommand => _cancelButtonCommand ??
            (_cancelButtonCommand = new DelegateCommand(CancelButtonCommandExecute));

        public DelegateCommand CloseWindowCommand => _closeWindowCommand ??
            (_closeWindowCommand = new DelegateCommand(CloseWindowCommandExecute));

        public DelegateCommand RequestNavigateCommand => _requestNavigateCommand ??
            (_requestNavigateCommand = new DelegateCommand(RequestNavigateCommandExecute));

        public void Show(MessageBoxInfo info)
        {
            ResetDialog();
            // These four are copied even when null or empty, unlike LinkText and CheckboxText
            // below, which keep their defaults in that case.
            Caption = info.Caption;
            Content = info.Text;
            Information = info.Info;
            Link = info.Link;

            // A null or empty LinkText keeps the translated default set by ResetDialog.
            if (!string.IsNullOrEmpty(info.LinkText))
            {
                LinkText = info.LinkText;
            }

            ShowCheckbox = info.ShowCheckbox;

            if (!string.IsNullOrEmpty(info.CheckboxText))
            {
                CheckboxText = info.CheckboxText;
            }

            // Replaced on every call, so a null here clears a callback left from an earlier
            // dialog.
            _okCommand = info.OkCommand;
            _yesCommand = info.YesCommand;
            _cancelCommand = info.CancelCommand;
            _linkCommand = info.LinkCommand;

            // SetButtonVisibility only switches buttons on; ResetDialog above has hidden buttons
            // shown earlier if this instance is reused.
            SetButtonVisibility(info.Buttons);
            SetButtonText(info.OkButtonText, info.YesButtonText, info.NoButtonText, info.CancelButtonText);
        }

        /// <summary>
        /// Turns on only the buttons for the given value. Example: YesNoCancel shows Yes, No and
        /// Cancel while OK stays hidden. A value matching no case leaves all four hidden.
        /// </summary>
        private void SetButtonVisibility(Common.Infrastructure.Enums.Dialogs.CustomMessageBoxButton messageButtons)
        {
            switch (messageButtons)
            {
                case Common.Infrastructure.Enums.Dialogs.CustomMessageBoxButton.OK:
                    IsOkButtonVisible = true;
                    break;

                case Common.Infrastructure.Enums.Dialogs.CustomMessageBoxButton.OKCancel:
                    IsOkButtonVisible = true;
                    IsCancelButtonVisible = true;
                    break;

                case Common.Infrastructure.Enums.Dialogs.CustomMessageBoxButton.YesNo:
                    IsYesButtonVisible = true;
                    IsNoButtonVisible = true;
                    break;

                case Common.Infrastructure.Enums.Dialogs.CustomMessageBoxButton.YesNoCancel:
                    IsYesButtonVisible = true;
                    IsNoButtonVisible = true;
                    IsCancelButtonVisible = true;
                    break;
            }
        }

        /// <summary>
        /// Each text changes only when the argument is non-empty. Example: okButtonText "Save"
        /// shows "Save", while null keeps the translated "OK".
        /// </summary>
        private void SetButtonText(string okButtonText = null, string yesButtonText = null, string noButtonText = null, string cancelButtonText = null)
        {
            OkButtonText = string.IsNullOrEmpty(okButtonText) ? OkButtonText : okButtonText;
            YesButtonText = string.IsNullOrEmpty(yesButtonText) ? YesButtonText : yesButtonText;
            NoButtonText = string.IsNullOrEmpty(noButtonText) ? NoButtonText : noButtonText;
            CancelButtonText = string.IsNullOrEmpty(cancelButtonText) ? CancelButtonText : cancelButtonText;
        }

        /// <summary>
        /// Clears visibility and checkbox state and restores the translated texts. Caption,
        /// Content, Information, Link and ShowCheckbox are not touched here because Show always
        /// overwrites them.
        /// </summary>
        private void ResetDialog()
        {
            IsCancelButtonVisible = false;
            IsNoButtonVisible = false;
            IsYesButtonVisible = false;
            IsOkButtonVisible = false;
            IsCheckboxChecked = false;

            OkButtonText = TranslatorExtension.Translate("OK");
            YesButtonText = TranslatorExtension.Translate("Yes");
            NoButtonText = TranslatorExtension.Translate("No");
            CancelButtonText = TranslatorExtension.Translate("Cancel");
            LinkText = TranslatorExtension.Translate("Click here for Help");
            CheckboxText = TranslatorExtension.Translate("Don't show again");
        }

        /// <summary>
        /// The callback runs before the close request; if it throws, CloseRequest is not raised.
        /// </summary>
        private void OkButtonCommandExecute()
        {
            _okCommand?.Invoke();
            RaiseCloseRequest(MessageBoxResult.OK);
        }

        private void YesButtonCommandExecute()
        {
            _yesCommand?.Invoke();
            RaiseCloseRequest(MessageBoxResult.Yes);
        }

        /// <summary>
        /// There is no callback for No, so it only reports MessageBoxResult.No.
        /// </summary>
        private void NoButtonCommandExecute()
        {
            RaiseCloseRequest(MessageBoxResult.No);
        }

        private void CancelButtonCommandExecute()
        {
            _cancelCommand?.Invoke();
            RaiseCloseRequest(MessageBoxResult.Cancel);
        }

        /// <summary>
        /// Closing the window reports Cancel but does not run _cancelCommand.
        /// </summary>
        private void CloseWindowCommandExecute()
        {
            RaiseCloseRequest(MessageBoxResult.Cancel);
        }

        private void RequestNavigateCommandExecute()
        {
            // Opens Link, then runs the link callback. No close request is raised, so the box
            // stays open.
            UrlManager.OpenUrl(Link);
            _linkCommand?.Invoke();
        }

        private void RaiseCloseRequest(MessageBoxResult dialogResult)
        {
            // With no subscriber, pressing a button runs only its callback.
            CloseRequest?.Invoke(this, dialogResult);
        }
    }

    /// <summary>
    /// Holds the result of a closed box together with whether its checkbox was ticked.
    /// </summary>
    public class CustomMessageBoxClosedEventArgs : EventArgs
    {
        public MessageBoxResult DialogResult { get; set; }

        public bool IsCheckboxChecked { get; set; }
    }
}
