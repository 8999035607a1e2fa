/*
 * Backs a sign-in form where the user enters an email and an activation code, which go to the
 * account manager's CN login once both are filled in. The free-trial link is shown only for the CN
 * distributor and opens an external page, while Close asks the navigation model to close the view.
 * The focus and key commands are UI helpers bound from the view. Focusing a masked text box clears
 * its validation error, and Enter moves focus to the next control. The navigation hooks do
 * nothing, so visiting the view starts no work.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Common.Core.Interfaces;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Logics;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.UI.Controls.Trial;

using Prism.Commands;

namespace Luminar.UI.ViewModels.Account
{
    public class AccountCNLoginViewModel : ObservableItem, INavigateAware
    {
        private readonly INavigationModel _navigationModel;
        private readonly IOnlineUrls _onlineUrls;
        private readonly IAccountManager _accountManager;

        private string _email;
        private bool _isFreeTrialVisible;
        private string _activationCode;

        private DelegateCommand _closeCommand;
        private DelegateCommand _activateCommand;
        private DelegateCommand _freeTrialCommand;
        private DelegateCommand<object> _gotFocusCommand;
        private DelegateCommand<KeyEventArgs> _previewKeyDownCommand;

        public AccountCNLoginViewModel(IAccountManager accountManager,
                                       INavigationModel navigationModel, 
                                       IOnlineUrls onlineUrls,
                                       IApplicationInfo applicationInfo)
        {
            _navigationModel = navigationModel;
            _accountManager = accountManager.OrThrowIfNull(nameof(accountManager));
            _onlineUrls = onlineUrls;

            // This class sets the flag only here, once, at construction, from the distributor
            // type.
            IsFreeTrialVisible = applicationInfo.DistributorType == Common.Infrastructure.Enums.DistributorType.CN;
        }

        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        public bool IsFreeTrialVisible
        {
            get => _isFreeTrialVisible;
            set => SetProperty(ref _isFreeTrialVisible, value);
        }

        public string ActivationCode
        {
            get => _activationCode;
            set => SetProperty(ref _activationCode, value);
        }

        /// <summary>
        /// Each command is created on first access and then reused, so every binding sees the same
        /// instance.
        /// </summary>
        public DelegateCommand CloseCommand => _closeCommand ?? (_closeCommand = new DelegateCommand(CloseCommandExecute));

        public DelegateCommand ActivateCommand => _activateCommand ?? (_activateCommand = new DelegateCommand(ActivateCommandExecute));

        public DelegateCommand FreeTrialCommand => _freeTrialCommand ?? (_freeTrialCommand = new DelegateCommand(FreeTrialCommandExecute));

        public DelegateCommand<object> GotFocusCommand => _gotFocusCommand ?? (_gotFocusCommand = new DelegateCommand<object>(GotFocusCommandExecute));

        public DelegateCommand<KeyEventArgs> PreviewKeyDownCommand => _previewKeyDownCommand ?? (_previewKeyDownCommand = new DelegateCommand<KeyEventArgs>(PreviewKeyDownCommandExecute));

        public void OnNavigateFrom()
        {
        }

        /// <summary>
        /// The explicit interface member ignores the document and runs the parameterless hook.
        /// </summary>
        void Common.Core.Interfaces.INavigateAware.OnNavigateTo(Common.Core.Interfaces.IImageDocument document) => OnNavigateTo();

        public void OnNavigateTo()
        {
        }

        public void CloseCommandExecute()
        {
            _navigationModel.Close();
        }

        private void GotFocusCommandExecute(object sender)
        {
            // Only a WatermarkedMaskedTextBox that currently has a validation error is touched,
            // and other senders are ignored. Clearing the error on its Text binding removes the
            // error state when the user returns to the field, until the binding validates again.
            if (sender is WatermarkedMaskedTextBox watermarkedMaskedTextBox && Validation.GetHasError(watermarkedMaskedTextBox))
            {                
                Validation.ClearInvalid(watermarkedMaskedTextBox.GetBindingExpression(TextBox.TextProperty));
            }
        }
        private void PreviewKeyDownCommandExecute(KeyEventArgs e)
        {
            // Any key other than Enter passes through with no effect.
            if (!e.Key.Equals(Key.Enter))
            {
                return;
            }

            if (e.Source is UIElement ui)
            {
                // Enter acts like Tab here: focus moves to the next element in tab order, so the
                // user can step from the email field to the code field by keyboard.
                ui.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        private async void ActivateCommandExecute()
        {
            // Both fields must be non-empty, so with either one null or "" the command does
            // nothing and shows nothing. Whitespace-only values pass this check. The method is
            // async void, so the login result is not observed here.
            if (!string.IsNullOrEmpty(Email) && !string.IsNullOrEmpty(ActivationCode))
            {
                await _accountManager.LoginCNAsync(Email, ActivationCode);
            }            
        }

        private void FreeTrialCommandExecute()
        {
            UrlManager.OpenUrl(_onlineUrls.CNDistributorBramelinFreeTrialURL, false, true);
        }
    }
}
