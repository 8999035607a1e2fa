/*
 * Turns share and export requests that arrive as Prism events into share flows for the current
 * image. The constructor subscribes every handler on the UI thread. The handlers open a share
 * chooser popup, send the open document by email, or share to SmugMug or 500px. For SmugMug and
 * 500px, the handler uses the gallery selection when the Gallery module is active and the open
 * document otherwise. Both kinds of image data come from the DAM container: its current image
 * document, or its gallery manager's selected model. The SmugMug and 500px share models are
 * created on first use and reused, while each request builds a fresh dialog view model.
 */
using Common.Core.Interfaces;
using Common.ExportDialog.Views;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events;
using Common.Infrastructure.Events.ExportEvents;
using Common.Infrastructure.Events.PopupEvents;
using Common.Infrastructure.Events.ShareEvents;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Special;
using Common.MVVM.DataModels;
using Common.MVVM.Extensions;
using Common.Sharing.DataModels;
using Common.Sharing.Models;
using Common.Sharing.ViewModels;
using Common.Sharing.Views;
using Luminar.Core.Containers;
using Luminar.Core.Documents;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Export;
using Prism.Events;
using System;
using System.Windows;
using Common.Infrastructure.Logics.Managers;
using Common.Web.Helpers;

namespace Luminar4.MainContent.Models
{
    internal class ActionUserModel
    {
        /// <summary>
        /// The loader and paths provider are only passed on to DAMExportInformationProvider when
        /// the gallery selection is shared.
        /// </summary>
        private readonly IImageLoader _imageReader;
        private readonly IPathsProvider _pathsProvider;
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// The email model is created in Init, but the SmugMug and 500px models stay null until
        /// their first share request.
        /// </summary>
        private EmailShareModel _emailShareModel;
        private SmugMugShareModel _smugMugShareModel;
        private FiveHundredPXShareModel _500pxShareModel;

        /// <summary>
        /// CloseExportDialog closes this view and resets it to null, so null means there is no
        /// dialog to close.
        /// </summary>
        private ExportDialogView _exportDialogView;
        /// <summary>
        /// Unlike the loader and paths provider, the container is not null-checked, so every lookup
        /// through it uses ?. and treats a missing container as nothing to share.
        /// </summary>
        private readonly DAMContainer _container;

        public ActionUserModel(IImageLoader imageReader, IPathsProvider pathsProvider, DAMContainer container)
        {
            _imageReader = imageReader.OrThrowIfNull(nameof(imageReader));
            _pathsProvider = pathsProvider.OrThrowIfNull(nameof(pathsProvider));
            _container = container;
            // The aggregator comes from EventContainer rather than from the constructor, so the
            // subscriptions and publishes here use the bus that EventContainer holds.
            _eventAggregator = EventContainer.EventInstance.EventAggregator;

            // Init runs last because the handlers it subscribes read the fields set above.
            Init();
        }

        private void Init()
        {
            _emailShareModel = new EmailShareModel();

            // Each handler is marshalled to the UI thread because the handlers create views and
            // dialog view models.
            _eventAggregator.GetEvent<PopupShareExecuteEvent>().Subscribe(OnPopupShareExecuteEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<ShareToSmugMug>().Subscribe(OnShareSmugMugExecuteEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<ShareTo500px>().Subscribe(OnShareTo500pxExecuteEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<ShareByEmail>().Subscribe(OnShareEmailExecuteEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<CloseExportDialog>().Subscribe(OnCloseExportDialog, ThreadOption.UIThread);
        }

        /// <summary>
        /// A false payload is ignored; only true opens the chooser popup.
        /// </summary>
        private void OnPopupShareExecuteEvent(bool isShow)
        {
            if (isShow)
            {
                DisplayPopupShare();
            }
        }

        /// <summary>
        /// If the flag is false or no document is open, the method returns before analytics,
        /// sharing or the ExportFinished publish.
        /// </summary>
        private void OnShareEmailExecuteEvent(bool isShow)
        {
            if (isShow)
            {
                var document = _container?.CurrentImageDocument;
                if (document == null)
                {
                    return;
                }

                Analytics.SendAsync(AnalyticsEventsEnum.ShareEmailExecute);
                _emailShareModel.ShareImage(document);
                RaiseExportFinished();
            }
        }

        /// <summary>
        /// Unlike the email handler, this one ignores isShow, and it sends analytics before it
        /// knows whether an image is available to share.
        /// </summary>
        private void OnShareTo500pxExecuteEvent(bool isShow)
        {
            Analytics.SendAsync(AnalyticsEventsEnum.ShareTo500pxExecute);
            if (NavigationManager.Instance.GetCurrentModule() == NavigationToViewEnum.Gallery)
            {
                ShareTo500pxGalleryExecute();
            }
            else
            {
                ShareTo500pxExecute();
            }
        }

        /// <summary>
        /// Editor path: shares the open document without an export information provider.
        /// </summary>
        private void ShareTo500pxExecute()
        {
            var document = _container?.CurrentImageDocument;
            if (document == null)
            {
                return;
            }

            ShareTo500px(document);
        }

        /// <summary>
        /// Gallery path: passes a null document, so the provider alone describes the selected
        /// image.
        /// </summary>
        private void ShareTo500pxGalleryExecute()
        {
            var provider = GetSelectedImageInfoProvider();
            if (provider == null)
            {
                return;
            }

            ShareTo500px(null, provider);
        }

        private void ShareTo500px(IImageDocument document, IExportInformationProvider provider = null)
        {
            if (_500pxShareModel == null)
            {
                _500pxShareModel = new FiveHundredPXShareModel();
            }

            // EXIF data always comes from the gallery selection, even on the editor path, and is
            // null when nothing is selected or the selection has no attributes.
            var exifDataModel = GetSelectedImageExifData();
            var viewModel = new FiveHundredPXShareViewModel(_500pxShareModel);
            viewModel.ShareImage(document, provider, exifDataModel);
        }

        /// <summary>
        /// Follows the same branching as the 500px handler and also ignores isShow.
        /// </summary>
        private void OnShareSmugMugExecuteEvent(bool isShow)
        {
            Analytics.SendAsync(AnalyticsEventsEnum.ShareSmugMugExecute);
            if (NavigationManager.Instance.GetCurrentModule() == NavigationToViewEnum.Gallery)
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
            var document = _container?.CurrentImageDocument;
            if (document == null)
            {
                return;
            }

            ShareToSmugMug(document);
        }

        private void ShareToSmugMugGalleryExecute()
        {
            var provider = GetSelectedImageInfoProvider();
            if (provider == null)
            {
                return;
            }

            // Unlike the 500px gallery path, this passes the provider's document as well as the
            // provider itself.
            ShareToSmugMug(provider.Document, provider);
        }

        private void ShareToSmugMug(IImageDocument document, IExportInformationProvider provider = null)
        {
            if (_smugMugShareModel == null)
            {
                _smugMugShareModel = new SmugMugShareModel();
            }

            var viewModel = new SmugMugShareDialogViewModel(_smugMugShareModel);
            viewModel.ShareImage(document, provider);
        }

        private void OnCloseExportDialog()
        {
            CloseExportDialog();
        }

        /// <summary>
        /// Calling this again after the dialog is closed is harmless, because the null check
        /// returns early.
        /// </summary>
        private void CloseExportDialog()
        {
            if (_exportDialogView == null)
            {
                return;
            }

            _exportDialogView.Close();
            // Clearing the field stops a later call from closing the same view a second time.
            _exportDialogView = null;
        }

        /// <summary>
        /// Builds the chooser popup anchored to the element named "ButtonShareImages" with fixed
        /// size and offsets, then hands it to whoever handles PopupEnableChangedEvent.
        /// </summary>
        private void DisplayPopupShare()
        {
            var popup = new SelectActionView();
            popup.PopupInfo = new PopupInfo
            {
                Width = 207,
                Height = 163,
                StartBlurPoint = new Point(8, 3),
                HorizontalOffset = 88, VerticalOffset = -203,
                IsCornerAtTop = true,
                CornerHorizontalOffset = 112,
                UIElementName = "ButtonShareImages"
            };

            _eventAggregator.GetEvent<PopupEnableChangedEvent>().Publish(popup);
        }

        /// <summary>
        /// Returns null when nothing is selected in the gallery, and callers treat that as nothing
        /// to share.
        /// </summary>
        private DAMExportInformationProvider GetSelectedImageInfoProvider()
        {
            var selectedModel = GetSelectedImageModel();
            if (selectedModel == null)
            {
                return null;
            }
            return new DAMExportInformationProvider(selectedModel, _imageReader, _pathsProvider);
        }

        /// <summary>
        /// Copies the camera fields of the selected image's attributes into a new model, or returns
        /// null when there is no selection or no attributes.
        /// </summary>
        private ImageExifDataModel GetSelectedImageExifData()
        {
            ImageExifDataModel result = null;
            var imageAttributes = GetSelectedImageModel()?.ImageAttributesModel;
            if (imageAttributes != null)
            {
                result = new ImageExifDataModel(imageAttributes.ShutterSpeed, imageAttributes.FocalLength,
                    imageAttributes.Aperture, imageAttributes.ISO, imageAttributes.GetImageDateTime(), imageAttributes.CameraModel, imageAttributes.LensPrettyName);
            }
            return result;
        }

        private IDAMImageModel GetSelectedImageModel()
        {
            // A null container or a null GalleryManager both give null.
            return _container?.GalleryManager?.CurrentSelectedModel;
        }

        private void RaiseExportFinished()
        {
            // The payload is default(ExportResultEnum), which is whichever enum member has the
            // value zero.
            _eventAggregator.GetEvent<ExportFinished>().Publish(default(ExportResultEnum));
        }
    }
}
