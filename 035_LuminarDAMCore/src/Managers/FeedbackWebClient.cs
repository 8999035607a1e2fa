/*
 * Links a feedback form to the app. A submit gathers the form data, an optional preview of the
 * selected image and that image's Guid, and passes them on through SubmitFeedback. A close request
 * raises Close through the dispatcher.
 */
using Common.Infrastructure.ApplicationEnvironment;
using Common.Web.DataModels.EvderiaAccount;
using Common.Web.Interfaces;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces;
using System;

namespace Luminar.DAM.Core.Managers
{
    public class FeedbackWebClient : BaseWebClient, IFeedbackWebClient
    {
        #region Properties

        private readonly IDispatcher _dispatcher;
        private readonly IPreviewManager _previewManager;
        private readonly MainContainer _mainContainer;

        #endregion


        #region Events

        public event Action<FeedbackDataModel, string, string> SubmitFeedback;
        public event Action Close;

        #endregion


        #region Ctors

        public FeedbackWebClient(IDispatcher dispatcher, IPreviewManager previewManager, MainContainer mainContainer)
        {
            _dispatcher = dispatcher;
            _mainContainer = mainContainer;
            _previewManager = previewManager;
        }

        #endregion


        #region IFeedbackWebClient

        /// <summary>
        /// This is async void, so the caller cannot await it or catch exceptions from the preview
        /// call. With AddPhoto false the image string stays empty, and with no selected model the
        /// Guid is empty.
        /// </summary>
        public async void HandleSubmitFeedback(FeedbackDataModel dataModel)
        {
            var imageBase64 = string.Empty;
            if (dataModel.AddPhoto)
            {
                imageBase64 = await _previewManager.GetImageBase64FromPreviewAsync(_mainContainer.SelectedModel);
            }

            SubmitFeedback?.Invoke(dataModel, imageBase64, _mainContainer.SelectedModel?.Guid ?? string.Empty);
        }

        public void HandleClose()
        {
            CloseWeb();
        }

        #endregion


        #region Privates

        private void CloseWeb()
        {
            // Close is raised through the dispatcher, whereas SubmitFeedback is raised on
            // whichever context the await resumes on.
            _dispatcher.Invoke(() =>
            {
                Close?.Invoke();
            });
        }

        #endregion
    }
}
