using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.TabMenu.DataModels;
using SmugMug.NET;

namespace Common.TabMenu.Models
{
    /// <summary>
    /// Signs in to SmugMug, lists the user's albums and uploads the document's image. It tells the
    /// dialog what to show through the callbacks; the sign-in is kept for the next share.
    /// </summary>
    public class SmugMugShareModel
    {
        /// <summary>
        /// The address the sign-in page returns to; the dialog's browser catches it by its name.
        /// </summary>
        private const string CallbackUrl = "http://localhost/OAuthCallback";

        private readonly SmugMugAuthorization _authorization = new SmugMugAuthorization();
        private SmugMugAPI _api;
        private string _userName;
        private string _imagePath;

        public Action<string> StartAuth;
        public Action<string> AuthComplete;
        public Action<bool> ShowImageUploadForm;
        public Action<List<Album>> UpdateAlbums;
        public Action<string> UploadFinished;

        /// <summary>
        /// Signed out, the sign-in page is shown; signed in, the albums are loaded before the upload
        /// form is shown.
        /// </summary>
        public async Task ShareImageAsync(IImageDocument document, IExportInformationProvider provider)
        {
            _imagePath = document?.ImagePath;
            if (_api == null)
            {
                StartAuth?.Invoke(_authorization.GetAuthorizationUrl(CallbackUrl));
                return;
            }

            await ShowUploadFormAsync();
        }

        /// <summary>
        /// Throws ProtocolException when the callback carries no sign-in.
        /// </summary>
        public async Task ProcessAuthResponseAsync(string url)
        {
            var api = new SmugMugAPI(_authorization.GetAccessToken(url));
            _userName = await api.GetAuthenticatedUserNameAsync();
            _api = api;
            AuthComplete?.Invoke(_userName);
            await ShowUploadFormAsync();
        }

        /// <summary>
        /// Forgets the sign-in and shows the sign-in page again.
        /// </summary>
        public void LogOut()
        {
            _api = null;
            _userName = null;
            AuthComplete?.Invoke(null);
            StartAuth?.Invoke(_authorization.GetAuthorizationUrl(CallbackUrl));
        }

        /// <summary>
        /// The result goes to UploadFinished as a text to translate; a failure is reported there too.
        /// </summary>
        public async Task UploadImageAsync(SmugMugUploadParameters parameters)
        {
            try
            {
                await _api.UploadImageAsync(_imagePath, parameters.SmugMugAlbum.Album, parameters.ImageTitle, parameters.ImageCaption,
                    parameters.ImageKeywords);
                UploadFinished?.Invoke("The image has been uploaded to SmugMug.");
            }
            catch (Exception)
            {
                UploadFinished?.Invoke("The image could not be uploaded to SmugMug.");
            }
        }

        private async Task ShowUploadFormAsync()
        {
            UpdateAlbums?.Invoke(await _api.GetAlbumsAsync(_userName));
            ShowImageUploadForm?.Invoke(false);
        }
    }
}
