/*
 * Turns share requests published on the application's event aggregator into share dialogs or share
 * calls for the current image. The constructor subscribes every handler on the UI thread, so each
 * instance reacts to every share event it receives. Each handler reads the item to share from the
 * DAMContainer at the moment the event arrives, and it returns without doing anything when nothing
 * is loaded. After the Facebook, Twitter and email paths it publishes ExportFinished. SmugMug
 * sharing uses either the open image document or the gallery's selected model, depending on the
 * current navigation module.
 */
namespace Luminar.DAM.MainContent.Models
{
    using System;
    using Common.Core.Interfaces;
    using Common.ExportDialog.Views;
    using Common.Infrastructure;
    using Common.Infrastructure.Enums;
    using Common.Infrastructure.Events.ExportEvents;
    using Common.Infrastructure.Events.PopupEvents;
    using Common.Infrastructure.Events.ShareEvents;
    using Common.Infrastructure.Logics;
    using Common.MVVM;
    using Common.MVVM.DataModels;
    using Common.TabMenu.Models;
    using Common.TabMenu.ViewModels;
    using Common.TabMenu.Views;
    using Luminar.Core.Documents;
    using Luminar.DAM.Core.Containers;
    using Luminar.DAM.Core.Models.Export;
    using Models;
    using Prism.Events;
    using Unity;

    internal class ActionUserModel
    {
        #region Fields

        /// <summary>
        /// Taken from the shared EventContainer singleton rather than passed in, so it is the same
        /// aggregator that MainContentModel uses.
        /// </summary>
        protected readonly IEventAggregator _eventAggregator;
        private readonly DAMContainer _container;
        /// <summary>
        /// Created once in Init and reused for every email share.
        /// </summary>
        private EmailShareModel _emailShareModel;
        /// <summary>
        /// Created lazily on the first SmugMug share and then reused by both SmugMug paths, so any
        /// state it holds carries over between shares.
        /// </summary>
        private SmugMugShareModel _smugMugShareModel;
        /// <summary>
        /// CloseExportDialog closes this view and resets it to null, so a repeated close request
        /// does nothing.
        /// </summary>
        private ExportDialogView _exportDialogView;

        #endregion Fields

        #region Construction

        public ActionUserModel(DAMContainer container)
        {
            _container = container;
            _eventAggregator = EventContainer.EventInstance.EventAggregator;
            // Init runs after _container is set because the handlers it subscribes read the
            // container.
            Init();
        }

        #endregion Construction

        #region Methods

        private void Init()
        {
            _emailShareModel = new EmailShareModel();
            // ThreadOption.UIThread makes Prism call the handlers on the UI thread, which the
            // popup and dialog windows they create need.
            _eventAggregator.GetEvent<PopupShareExecuteEvent>().Subscribe(OnPopupShareExecuteEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<ShareToFacebook>().Subscribe(OnShareFacebookExecuteEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<ShareToTwitter>().Subscribe(OnShareTwitterExecuteEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<ShareToSmugMug>().Subscribe(OnShareSmugMugExecuteEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<ShareByEmail>().Subscribe(OnShareEmailExecuteEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<CloseExportDialog>().Subscribe(OnCloseExportDialog, ThreadOption.UIThread);
        }

        /// <summary>
        /// Only a true flag opens the popup; a false flag is ignored.
        /// </summary>
        private void OnPopupShareExecuteEvent(bool isShow)
        {
            if (isShow)
            {
                DisplayPopupShare();
            }
        }

        private void OnShareFacebookExecuteEvent(bool isShow)
        {
            if (isShow)
            {
                // The container's RenderManager, not CurrentImageDocument, is passed to the
                // Facebook and Twitter view models. When it is null, no dialog opens and
                // ExportFinished is not published.
                var imageDocument = _container.RenderManager;
                if (imageDocument == null)
                {
                    return;
                }

                DisplayShareDialog(new FacebookShareViewModel(imageDocument));
                // Published as soon as the dialog has been shown, with
                // ExportResultEnum.SaveComplited.
                RaiseExportFinished();
            }
        }

        private void OnShareTwitterExecuteEvent(bool isShow)
        {
            if (isShow)
            {
                var imageDocument = _container.RenderManager;
                if (imageDocument == null)
                {
                    return;
                }

                DisplayShareDialog(new TwitterShareViewModel(imageDocument));
                RaiseExportFinished();
            }
        }

        private void OnShareEmailExecuteEvent(bool isShow)
        {
            if (isShow)
            {
                // When there is no current image document, the email share is skipped and
                // ExportFinished is not published.
                var imageDocument = (_container)?.CurrentImageDocument;
                if (imageDocument == null)
                {
                    return;
                }

                _emailShareModel.ShareImage(imageDocument);
                RaiseExportFinished();
            }
        }

        private void OnShareSmugMugExecuteEvent(bool isShow)
        {
            // In the SmugMug module the gallery's selected model is shared. Anywhere else, the
            // open image document is shared.
            if (NavigationManager.Instance.GetCurrentModule() == NavigationToViewEnum.SmugMug)
            {
                ShareToSmugMugGalleryExecute();
            }
            else
            {
                ShareToSmugMugExecute();
            }
        }

        private void ShareToSmugMugExecute()
        {
            var imageDocument = (_container)?.CurrentImageDocument;
            if (imageDocument == null)
            {
                return;
            }

            if (_smugMugShareModel == null)
            {
                _smugMugShareModel = new SmugMugShareModel();
            }

            var viewModel = new SmugMugShareDialogViewModel(_smugMugShareModel);

            // This path passes null for the export information provider, unlike the gallery path.
            viewModel.ShareImage(imageDocument, null);
        }

        private void ShareToSmugMugGalleryExecute()
        {
            // The provider is resolved as IDAMPathsProvider and cast to
            // ApplicationEnvironment.IPathsProvider below. That cast throws InvalidCastException
            // if the registered implementation lacks that interface.
            var pathsProvider = ApplicationEnvironment.IOContainer.Instance
                .Resolve<Infrastructure.Interfaces.IDAMPathsProvider>();
            // When there is no gallery or no selection, the method returns before building
            // anything.
            var model = _container?.GalleryManager?.CurrentSelectedModel;
            if (model == null)
            {
                return;
            }

            var exportInformationProvider =
                new DAMExportInformationProvider(model, (ApplicationEnvironment.IPathsProvider) pathsProvider);

            if (_smugMugShareModel == null)
            {
                _smugMugShareModel = new SmugMugShareModel();
            }

            var viewModel = new SmugMugShareDialogViewModel(_smugMugShareModel);

            // Both the document and the provider come from the selected gallery model.
            viewModel.ShareImage(exportInformationProvider.Document, exportInformationProvider);
        }

        private void OnCloseExportDialog()
        {
            CloseExportDialog();
        }

        private void DisplayShareDialog(ObservableItem viewModel)
        {
            // A new dialog is built for each request and no reference to it is kept.
            var dialog = new ShareDialog
            {
                DataContext = viewModel
            };


            dialog.Show();
        }

        private void CloseExportDialog()
        {
            if (_exportDialogView == null)
            {
                return;
            }

            _exportDialogView.Close();
            _exportDialogView = null;
        }

        #endregion Methods

        #region Popups methods to ExportModule

        /// <summary>
        /// Builds the share action popup with fixed geometry, anchored to the element named
        /// "ButtonShareImages", and publishes it on PopupEnableChangedEvent for the popup host to
        /// display.
        /// </summary>
        private void DisplayPopupShare()
        {
            var popupShare = new SelectActionView();
            popupShare.PopupInfo = new PopupInfo
            {
                Width = 207,
                Height = 163,
                StartBlurPoint = new System.Windows.Point(8, 3),
                HorizontalOffset = 88,
                VerticalOffset = -203,
                IsCornerAtTop = true,
                CornerHorizontalOffset = 112,
                UIElementName = "ButtonShareImages"
            };
            _eventAggregator.GetEvent<PopupEnableChangedEvent>().Publish(popupShare);
        }

        private void RaiseExportFinished()
        {
            _eventAggregator.GetEvent<ExportFinished>().Publish(ExportResultEnum.SaveComplited);
        }

        #endregion Popups methods to ExportModule
    }
}
