/*
 * Runs the SmugMug upload dialog through callbacks from SmugMugShareModel. The constructor wires
 * five model delegates to handlers and builds the outer dialog plus the auth and files views, all
 * using this view model as data context. ShareImage starts the model's flow. An auth request shows
 * the auth view with its URL, and browser frame loads containing "OAuthCallback" go back to the
 * model. After auth, the model supplies the user name, the albums and the upload form. UploadImage
 * sends the entered fields and the chosen album. When the upload finishes, the result is shown and
 * the dialog closes four seconds later.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using CefSharp;
using Common.MVVM;
using Common.TabMenu.DataModels;
using Common.TabMenu.Models;
using Common.TabMenu.Views;
using Prism.Commands;
using SmugMug.NET;
using Common.Core.Interfaces;
using Common.Localizer.Helpers;
using System.Windows.Threading;
using System.Threading.Tasks;

namespace Common.TabMenu.ViewModels
{
    public class SmugMugShareDialogViewModel : ObservableItem
    {
        private readonly SmugMugShareModel _smugMugShareModel;
        /// <summary>
        /// Captured at construction so the delayed close can be marshalled back from a thread-pool
        /// thread; it is null when no Application exists, and then the delayed close never runs.
        /// </summary>
        private readonly Dispatcher _uiDispatcher;

        #region Private fields

        private FrameworkElement  _mainContent;
        private readonly SmugMugShareDialogAuthView _smugMugShareDialogAuthView;
        private readonly SmugMugShareDialogFilesView _smugMugShareDialogFilesView;
        private readonly SmugMugShareDialogView _smugMugShareDialogView;
        private string _userName;
        private string _uploadResult;
        private string _authUrl;
        private string _imageTitle;
        private string _imageCaption;
        private string _imageKeywords;
        private ObservableCollection<SmugMugAlbum> _smugMugAlbums;
        private SmugMugAlbum _selectedAlbum;
        private DelegateCommand _cancel;
        private DelegateCommand _logOut;
        private DelegateCommand _uploadImage;
        private DelegateCommand<FrameLoadStartEventArgs> _frameLoadStart;

        #endregion Private fields

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="smugMugShareModel"></param>
        public SmugMugShareDialogViewModel(SmugMugShareModel smugMugShareModel)
        {
            _uiDispatcher = Application.Current?.Dispatcher;
            _smugMugAlbums = new ObservableCollection<SmugMugAlbum>();
            _smugMugShareModel = smugMugShareModel ?? throw new ArgumentNullException(nameof(smugMugShareModel));
            // These are plain assignments, so a later view model built on the same model replaces
            // these handlers.
            _smugMugShareModel.StartAuth = OnStartAuth;
            _smugMugShareModel.AuthComplete = OnAuthComplete;
            _smugMugShareModel.ShowImageUploadForm = OnShowImageUploadForm;
            _smugMugShareModel.UpdateAlbums = OnUpdateAlbums;
            _smugMugShareModel.UploadFinished = OnUploadFinished;
            // The three views are built once and reused; changing screens only swaps the
            // MainContent reference.
            _smugMugShareDialogView = new SmugMugShareDialogView(this);
            _smugMugShareDialogAuthView = new SmugMugShareDialogAuthView(this);
            _smugMugShareDialogFilesView = new SmugMugShareDialogFilesView(this);
        }

        #region Properties

        public DelegateCommand Cancel => 
            _cancel ?? (_cancel = new DelegateCommand(CancelExecute));

        public DelegateCommand LogOut => 
            _logOut ?? (_logOut = new DelegateCommand(LogOutExecute));

        public DelegateCommand UploadImage => 
            _uploadImage ?? (_uploadImage = new DelegateCommand(UploadImageExecute));

        public DelegateCommand<FrameLoadStartEventArgs> FrameLoadStart =>
            _frameLoadStart ?? (_frameLoadStart = new DelegateCommand<FrameLoadStartEventArgs>(FrameLoadStartExecute));


        public FrameworkElement MainContent
        {
            get => _mainContent;
            set
            {
                _mainContent = value;
                RaisePropertyChanged(() => MainContent);
            }
        }

        public string AuthUrl
        {
            get => _authUrl;
            set
            {
                _authUrl = value;
                RaisePropertyChanged(() => AuthUrl);
            }
        }

        public string ImageTitle
        {
            get => _imageTitle;
            set
            {
                _imageTitle = value;
                RaisePropertyChanged(() => ImageTitle);
            }
        }

        public string ImageCaption
        {
            get => _imageCaption;
            set
            {
                _imageCaption = value;
                RaisePropertyChanged(() => ImageCaption);
            }
        }

        public string ImageKeywords
        {
            get => _imageKeywords;
            set
            {
                _imageKeywords = value;
                RaisePropertyChanged(() => ImageKeywords);
            }
        }

        public ObservableCollection<SmugMugAlbum> SmugMugAlbums
        {
            get => _smugMugAlbums;
            set
            {
                _smugMugAlbums = value;
                RaisePropertyChanged(() => SmugMugAlbums);
            }
        }

        public SmugMugAlbum SelectedAlbum
        {
            get => _selectedAlbum;
            set
            {
                _selectedAlbum = value;
                RaisePropertyChanged(() => SelectedAlbum);
            }
        }

        public string UploadResult
        {
            get => _uploadResult;
            set
            {
                _uploadResult = value;
                RaisePropertyChanged(() => UploadResult);
            }
        }

        public string UserName
        {
            get => _userName;
            set
            {
                _userName = value;
                RaisePropertyChanged(() => UserName);
            }
        }

        #endregion Properties

        /// <summary>
        /// Because this is async void, any exception is caught here: a ProtocolException gets the
        /// connection message, and any other exception gets the generic one.
        /// </summary>
        public async void ShareImage(IImageDocument document, IExportInformationProvider provider = null)
        {
            try
            {
                await _smugMugShareModel.ShareImageAsync(document, provider);
            }
            catch (DotNetOpenAuth.Messaging.ProtocolException)
            {
                MessageBox.Show(TranslatorExtension.Translate("Authentication failed. Please check your Internet connection and try again."));
            }
            catch (Exception)
            {
                MessageBox.Show(TranslatorExtension.Translate("Oops. Something went wrong."));
            }
        }

        #region Private methods

        private void CancelExecute()
        {
            _smugMugShareDialogView.Close();
        }

        private void LogOutExecute()
        {
            _smugMugShareModel.LogOut();
        }

        private void UploadImageExecute()
        {
            // With no album selected, nothing is uploaded and no message is shown.
            if (SelectedAlbum == null)
            {
                return;
            }

            var parameters = new SmugMugUploadParameters
            {
                ImageCaption = ImageCaption,
                ImageTitle = ImageTitle,
                ImageKeywords = ImageKeywords,
                SmugMugAlbum = SelectedAlbum,
            };
            // The outcome comes back through the UploadFinished callback, not through this call.
            _smugMugShareModel.UploadImageAsync(parameters);
        }

        private void OnStartAuth(string url)
        {
            // An empty URL is ignored, leaving the dialog as it is.
            if (string.IsNullOrEmpty(url))
            {
                return;
            }

            MainContent = _smugMugShareDialogAuthView;
            AuthUrl = url;
            // ShowDialog blocks until the window closes, and calling it on a window already shown
            // throws, so a repeat callback while the dialog is open only swaps the content.
            if (!_smugMugShareDialogView.IsVisible)
            {
                _smugMugShareDialogView.ShowDialog();
            }
        }

        private void OnAuthComplete(string userName)
        {
            UserName = userName;
        }

        private void OnShowImageUploadForm(bool showEmpty)
        {
            // When showEmpty is true, the current content is kept and the dialog is only made
            // visible.
            if (!showEmpty)
            {
                MainContent = _smugMugShareDialogFilesView;
            }

            if (!_smugMugShareDialogView.IsVisible)
            {
                _smugMugShareDialogView.ShowDialog();
            }
        }

        private void OnUpdateAlbums(List<Album> albums)
        {
            // The collection is cleared and refilled in place, so existing bindings keep the same
            // instance; the first album is preselected, or null when the list is empty.
            SmugMugAlbums.Clear();
            SmugMugAlbums.AddRange(albums.Select(x => new SmugMugAlbum(x)).ToArray());
            SelectedAlbum = SmugMugAlbums.FirstOrDefault();
        }

        private void OnUploadFinished(string result)
        {
            // The model's result string is used as a translation key, and clearing MainContent
            // leaves only the result text on screen.
            UploadResult = TranslatorExtension.Translate(result);
            MainContent = null;
            // The 4000 ms wait runs on a thread pool thread, then CancelExecute is queued on the
            // UI dispatcher, since the window must be closed from its own thread.
            Task.Run(async () =>
            {
                await Task.Delay(4000);
                _uiDispatcher?.BeginInvoke(new Action(CancelExecute));
            });
        }

        private void FrameLoadStartExecute(FrameLoadStartEventArgs args)
        {
            // This is a substring test, so any frame URL containing "OAuthCallback" anywhere is
            // forwarded to the model.
            if (args.Url.Contains("OAuthCallback"))
            {
                _smugMugShareModel?.ProcessAuthResponseAsync(args.Url);
            }
        }

        #endregion Private methods
    }
}
