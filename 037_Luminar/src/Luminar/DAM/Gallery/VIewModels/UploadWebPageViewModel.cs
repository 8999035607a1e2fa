/*
 * Drives the web-page upload screen for a portfolio album. The constructor shows a progress page
 * first. `ShowCommand` runs the whole upload once: it publishes the album if needed, refreshes the
 * auth token, and hands the images to the share model. It also passes callbacks that update
 * progress, advance steps and swap `WebViewModel` to the finished page. `_isOperationInProgress`
 * and `_cancellationTokenSource` are shared with `CloseCommandExecute`, which asks the user to
 * confirm before cancelling a running upload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums.Dialogs;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Logics.Loggers;
using Common.Localizer.Helpers;
using Common.MVVM.Commands;
using Common.MVVM;
using Common.Web.DataModels;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Common.WebBrowser.ViewModels;
using Luminar.DAM.Core.Exceptions;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Export;
using Common.Infrastructure.DataModels.Dialogs;

namespace Luminar.DAM.Gallery.VIewModels
{
    public class UploadWebPageViewModel : ObservableItem
    {
        /// <summary>
        /// Compared case-insensitively in `PublishAlbumAsync`, so "Published" also counts as
        /// already published.
        /// </summary>
        private const string AlbumPublishedStatus = "published";

        private readonly EvderiaAPIHelper _evderiaAPIHelper;
        private readonly ISpecialWebHelper _specialWebHelper;
        private readonly IWebPagesWebClient _webClient;
        private readonly PortfolioManager _portfolioManager;
        private readonly IInternetConnectionMonitor _connectionMonitor;
        private readonly IDispatcher _dispatcher;
        private readonly TokenProvider _tokenProvider;
        private readonly IDialogCreator _dialogCreator;
        private readonly List<IDAMImageModel> _images;
        private readonly WebPagesShareModel _shareModel;
        /// <summary>
        /// Kept separately from `WebViewModel` because its progress and step methods are handed to
        /// the share model as callbacks even after the view is swapped.
        /// </summary>
        private readonly ProgressWebPageViewModel _progressWebViewModel;
        private readonly string _albumId;
        private readonly bool _isExistingSpace;

        private WebViewModel _webViewModel;
        private AsyncCommand _showCommand;
        private bool _isWebPageLoaded;
        /// <summary>
        /// Exists only while `ShowCommandExecuteAsync` runs; it is null before and after, which is
        /// why `CloseCommandExecute` cancels through `?.`.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Set and cleared by `ShowCommandExecuteAsync` and read by `CloseCommandExecute` to decide
        /// whether closing needs a confirmation.
        /// </summary>
        private bool _isOperationInProgress;
        /// <summary>
        /// Invoked only when publishing or sharing fails with `WebUploadException`, so the owner
        /// can close the web view.
        /// </summary>
        private Action _onCloseWebView;

        public bool IsWebPageLoaded
        {
            get => _isWebPageLoaded;
            set => SetProperty(ref _isWebPageLoaded, value);
        }

        public AsyncCommand ShowCommand => 
            _showCommand ??= new AsyncCommand(ShowCommandExecuteAsync);

        public WebViewModel WebViewModel
        {
            get => _webViewModel;
            protected set => SetProperty(ref _webViewModel, value);
        }

        public UploadWebPageViewModel(string albumId,
            List<IDAMImageModel> images,
            IWebPagesWebClient webClient,
            WebPagesShareModel shareModel,
            ISpecialWebHelper specialWebHelper,
            PortfolioManager portfolioManager,
            IInternetConnectionMonitor connectionMonitor,
            IDispatcher dispatcher,
            EvderiaAPIHelper evderiaAPIHelper,
            TokenProvider tokenProvider,
            bool isExistingSpace,
            IDialogCreator dialogCreator,
            Action onCloseWebView)
        {
            _evderiaAPIHelper = evderiaAPIHelper;
            _specialWebHelper = specialWebHelper;
            _webClient = webClient;
            _portfolioManager = portfolioManager;
            _connectionMonitor = connectionMonitor;
            _dispatcher = dispatcher;
            _tokenProvider = tokenProvider;
            _dialogCreator = dialogCreator;
            _albumId = albumId;
            _isExistingSpace = isExistingSpace;
            _onCloseWebView = onCloseWebView;

            // Create initial progress web page view model
            var loadingUrl = evderiaAPIHelper.GetUploadWebPageUrl(images.Count, isExistingSpace);

            var settings = new WebPagesWebSettings(webClient)
            {
                BrowserUri = loadingUrl,
                JavaScriptList = new List<string>(),
                UriListToNotifyOnRequest = new List<string>()
            };

            _progressWebViewModel = new ProgressWebPageViewModel(settings, _specialWebHelper, connectionMonitor, dispatcher);

            _images = images;
            _shareModel = shareModel;

            // Set initial web view to progress page
            WebViewModel = _progressWebViewModel;
        }

        /// <summary>
        /// Handed to the share model as a callback. It builds the album page for `_albumId`, forces
        /// a token refresh and then reads the token, so the page opens with a fresh token. It wires
        /// the browser's size callback to the new view model before assigning it to `WebViewModel`.
        /// </summary>
        private async Task ShowWebPageAsync()
        {
            var url = _evderiaAPIHelper.GetWebPageUrl(_albumId);
            var settings = new WebPagesWebSettings(_webClient)
            {
                BrowserUri = url,
                JavaScriptList = new List<string>(),
                UriListToNotifyOnRequest = new List<string>()
            };

            await _tokenProvider.ForceRefreshAsync().FreeContext();
            var authToken = await _tokenProvider.GetTokenAsync().FreeContext();

            var displayViewModel = new DisplayWebPageViewModel(settings, _specialWebHelper, _connectionMonitor, _dispatcher, authToken);
            settings.CefJsObjectCallBack.SetBrowserSize += displayViewModel.SetBrowserSize;
            WebViewModel = displayViewModel;
        }

        /// <summary>
        /// The `IsWebPageLoaded` guard makes this run at most once per instance; later invocations
        /// return at once. Publishing must finish before sharing starts, and the token is refreshed
        /// in between.
        /// </summary>
        private async Task ShowCommandExecuteAsync()
        {
            if (IsWebPageLoaded)
            {
                return;
            }

            IsWebPageLoaded = true;

            _cancellationTokenSource = new CancellationTokenSource();

            _isOperationInProgress = true;

            try
            {
                await PublishAlbumAsync().FreeContext();
                await _tokenProvider.ForceRefreshAsync().FreeContext();

                var sharedAlbumId = await _shareModel.ShareImagesAsync(
                    _albumId,
                    _images,
                    _progressWebViewModel.UpdateExportingProgress,
                    _progressWebViewModel.GoToNextStep,
                    ShowWebPageAsync,
                    _cancellationTokenSource.Token).FreeContext();

                // Partial failures do not throw: the upload still counts as done, the user only
                // sees the "some photos weren't published" message, and the web view stays open.
                if (sharedAlbumId.HasExportErrors)
                {
                    ShowErrorMessage();
                }
            }
            catch (WebUploadException ex)
            {
                // Unlike the other failures, this one also tells the user and closes the view; the
                // `finally` block still runs despite the `return`.
                Log.Error(ex);

                ShowErrorMessage();

                _onCloseWebView?.Invoke();
                return;
            }
            catch (OperationCanceledException)
            {
                // Operation was cancelled by user, this is expected
                Log.Info("Upload to webpage operation was cancelled by user");
            }
            catch (Exception ex)
            {
                Log.Error("Error uploading images to webpage", ex);
            }
            finally
            {
                // Clearing the flag and nulling the source here means a later close needs no
                // confirmation and cannot cancel a disposed source.
                _isOperationInProgress = false;
                _cancellationTokenSource?.Dispose();
                _cancellationTokenSource = null;
            }
        }

        /// <summary>
        /// Does nothing without a portfolio manager. For an existing space it publishes only when
        /// the album is listed and its status is not "published"; an unlisted album is skipped. A
        /// new space is always published. Every exception is rethrown as `WebUploadException`, so
        /// the caller closes the view instead of uploading to an unpublished album.
        /// </summary>
        private async Task PublishAlbumAsync()
        {
            try
            {
                if (_portfolioManager != null)
                {
                    if (_isExistingSpace)
                    {
                        var currentAlbum = _portfolioManager.Albums?.FirstOrDefault(x => x.AlbumId == _albumId);
                        if (currentAlbum == null || currentAlbum.Status.Equals(AlbumPublishedStatus, StringComparison.OrdinalIgnoreCase))
                        {
                            return;
                        }

                        await _portfolioManager.PublishAlbumAsync(_albumId).FreeContext();
                        return;
                    }

                    await _portfolioManager.PublishAlbumAsync(_albumId).FreeContext();
                }
            }
            catch (Exception ex)
            {
                throw new WebUploadException("Error publishing portfolio album", ex);
            }
        }

        /// <summary>
        /// Shown with no buttons, as a notice only.
        /// </summary>
        private void ShowErrorMessage()
        {
            // Show error message about failed photos
            var errorMessage = new MessageBoxInfo(
                "Some photos weren't published".Translate(),
                "You can add them to your Space later.".Translate(),
                CustomMessageBoxButton.None)
            {
                Buttons = CustomMessageBoxButton.None
            };
            _dialogCreator.CustomMessageBox.ShowDialog(errorMessage);
        }

        /// <summary>
        /// Returns whether the view may close. While an upload runs it asks for confirmation;
        /// choosing "Stop" cancels the token so the running command stops, and any other answer
        /// keeps the view open. The message differs for updating an existing space versus creating
        /// a new one.
        /// </summary>
        public bool CloseCommandExecute()
        {
            if (_isOperationInProgress)
            {
                var message = _isExistingSpace
                    ? "Space will be updated, some photos won't be published.".Translate()
                    : "Space will be created, some photos won't be published.".Translate();

                var confirmStopExport = new MessageBoxInfo(
                    "Stop publishing?".Translate(),
                    message,
                    CustomMessageBoxButton.None)
                {
                    Buttons = CustomMessageBoxButton.OkCancel,
                    OkButtonText = "Stop".Translate()
                };
                if (_dialogCreator.CustomMessageBox.ShowDialog(confirmStopExport) == DialogResult.OK)
                {
                    _cancellationTokenSource?.Cancel();
                    return true;
                }

                return false;
            }

            return true;
        }
    }
}
