/*
 * Base view model for pages shown in an embedded web view. It owns the WebViewModel and its
 * settings and passes page requests (close, open, resize, go back) on to that WebViewModel. It
 * also runs a connection check whenever a page is entered. Subclasses must assign
 * WebBrowserSettings and WebViewModel before using the helpers, because those members use them
 * without null checks. The expected order is RecreateTroubleshootCancellationToken, then
 * CheckNetworkConnectionAsync, which awaits AccountManager's offline check and then starts a
 * 20-second timer. When the timer expires, a troubleshooting dialog appears unless the token was
 * cancelled or the web view already has a size.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Special;
using Common.Login.Interfaces;
using Common.MVVM;
using Common.Web.DataModels.EvderiaAccount;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Prism.Commands;
using Common.Infrastructure.DataModels.Dialogs;

namespace Luminar.UI.ViewModels.Account
{
    public abstract class EvderiaBaseWebViewModel : ObservableItem, IEvderiaWebClient
    {
        /// <summary>
        /// Translated once per instance. The same text is the default offline message and the body
        /// of the troubleshooting dialog.
        /// </summary>
        private readonly string _connectionTroubleshootMessage = Common.Localizer.Helpers.TranslatorExtension.Translate("The connection has timed out. Check your internet, antivirus, or firewall settings and try again.");
        private readonly TimeSpan _timeout;
        /// <summary>
        /// Stays null until RecreateTroubleshootCancellationToken runs, and
        /// CheckNetworkConnectionAsync reads _cts.Token, so that call must come first. Each timer
        /// keeps the token it started with, so replacing the source later does not affect a timer
        /// that is already running.
        /// </summary>
        private CancellationTokenSource _cts;

        private Common.WebBrowser.ViewModels.WebViewModel _webViewModel;
        private IWebBrowserSettings _webBrowserSettings;
        private readonly IDialogCreator _dialogCreator;
        
        private bool _canNavigateBack;
        private bool _isTopBarVisible;

        private DelegateCommand _navigationBackCommand;

        #region Abstract properties
        /// <summary>
        /// Passed to the offline check in CheckNetworkConnectionAsync. Subclasses can return
        /// DefaultOfflineErrorMessage.
        /// </summary>
        protected abstract string OfflineErrorMessage { get; }
        #endregion

        protected string DefaultOfflineErrorMessage
        { 
            get
            {
                return _connectionTroubleshootMessage;
            }
        }

        protected IAccountManager AccountManager { get; }

        public bool CanNavigateBack
        {
            get => _canNavigateBack;
            private set => SetProperty(ref _canNavigateBack, value);
        }

        public bool IsTopBarVisible
        {
            get => _isTopBarVisible;
            protected set => SetProperty(ref _isTopBarVisible, value);
        }

        public Common.WebBrowser.ViewModels.WebViewModel WebViewModel
        {
            get => _webViewModel;
            protected set => SetProperty(ref _webViewModel, value);
        }

        protected IWebBrowserSettings WebBrowserSettings
        {
            get => _webBrowserSettings;
            set => SetProperty(ref _webBrowserSettings, value);
        }

        /// <summary>
        /// Created on first read. Its can-execute check reads CanNavigateBack, which
        /// OnCanGoBackUpdated keeps current.
        /// </summary>
        public DelegateCommand NavigationBackCommand => _navigationBackCommand ?? (_navigationBackCommand = new DelegateCommand(NavigateBackCommandExecute,
                                                                                                                               NavigateBackCommandCanExecute));

        public EvderiaBaseWebViewModel(IAccountManager accountManager,
                                      IDialogCreator dialogCreator)
        {
            AccountManager = accountManager.OrThrowIfNull(nameof(accountManager));
            _dialogCreator = dialogCreator.OrThrowIfNull(nameof(dialogCreator));
            // Fixed wait before IsWebViewLoadingUnsuccessful is tested.
            _timeout = TimeSpan.FromSeconds(20);
        }

        public void ClosePopup(string param)
        {
            WebViewModel.CloseWebview(param);
        }

        public void OpenWebview(string url)
        {
            WebViewModel.OpenWebview(url);
        }

        public void GetWindowSize(string param)
        {
            // The page sends its size as a string parameter. EvderiaAPIHelper parses it into width
            // and height, which are applied to the browser.
            CallbackSizeDataModel callbackSizeDataModel = EvderiaAPIHelper.GetSizeDataModel(param);
            WebViewModel.SetBrowserSize(callbackSizeDataModel.Width, callbackSizeDataModel.Height);
        }

        public void NavigateBack()
        {
            WebViewModel.NavigateBack();
        }

        public virtual void OpenUrlInWebBrowser(string url)
        {
            UrlManager.OpenUrl(url);
        }

        public abstract string GetInitialWebUrl();

        protected void NavigateToInitialUrl()
        {
            string url = GetInitialWebUrl();
            // Navigation is started by assigning the URL to BrowserUri, not by calling a method.
            WebViewModel.BrowserUri = url;
        }

        protected void InitDefaultWebBrowserSettings()
        {
            // Replaces both lists with empty ones: no scripts are listed and no hosts are sent to
            // the external browser. WebBrowserSettings must already be assigned.
            WebBrowserSettings.JavaScriptList = new System.Collections.Generic.List<string>();
            WebBrowserSettings.HostsListToOpenInExternalBrowser = new System.Collections.Generic.List<string>();
        }

        protected bool IsWebViewLoadingUnsuccessful(CancellationToken token)
        {
            // True only if the page has not been left (token not cancelled) and the web view still
            // reports no size. Example: if the user navigates away before 20 seconds, the token is
            // cancelled, the result is false, and no dialog appears.
            return !token.IsCancellationRequested && !WebViewModel.HasSize;
        }

        protected void RecreateTroubleshootCancellationToken()
        {
            // Cancels the previous visit's token first, so a timer left over from that visit
            // cannot show the dialog during this one.
            CancelTroubleshootCancellationToken();
            _cts = new CancellationTokenSource();
        }

        protected void CancelTroubleshootCancellationToken()
        {
            _cts?.Cancel();
        }

        protected virtual async Task CheckNetworkConnectionAsync()
        {
            await AccountManager.CloseAppIfOfflineAsync(OfflineErrorMessage).FreeContext();

            // Fire-and-forget: the method returns once the offline check finishes, and the timer
            // runs on its own.
            StartTroubleshootTimeoutAsync(_cts.Token).DontAwait();
        }

        protected void OnCanGoBackUpdated(bool canGoBack)
        {
            CanNavigateBack = canGoBack;
            // Needed because the command caches its can-execute state; without this call a bound
            // back button would not enable or disable.
            NavigationBackCommand.RaiseCanExecuteChanged();
        }

        private async Task StartTroubleshootTimeoutAsync(CancellationToken token)
        {
            // After the delay, only the token captured when the timer started decides whether the
            // dialog appears.
            await Task.Delay(_timeout).FreeContext();

            if (IsWebViewLoadingUnsuccessful(token))
            {
                // The analytics event is sent before the dialog is shown.
                Analytics.Send(AnalyticsEventsEnum.SHOW_CONNECTION_TROUBLESHOOT);

                _dialogCreator.CustomMessageBox.ShowDialog(new MessageBoxInfo(string.Empty,
                                                                              _connectionTroubleshootMessage));
            }
        }

        private void NavigateBackCommandExecute()
        {
            NavigateBack();
        }
        private bool NavigateBackCommandCanExecute()
        {
            return CanNavigateBack;
        }
    }
}
