/*
 * Handles the main window's share actions raised through the event aggregator. On construction it
 * creates one EmailShareModel and subscribes two handlers on the UI thread. A share-popup request
 * opens the action-selection popup. A share-by-email request sends either the gallery's selected
 * photo or the editor's current document by email and then publishes ExportFinished with Success.
 * Export providers for gallery photos are built from the selected model together with the paths
 * provider.
 */
using System;
using Common.Core.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.ExportEvents;
using Common.Infrastructure.Events.ShareEvents;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Special;
using Common.Sharing.Models;
using Common.UI.Controls.Effects;
using Common.UI.Interfaces;
using Common.UI.Popups;
using Common.UI.Popups.PopupEvents;
using Common.Web.Helpers;
using Luminar.Core.Documents;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Models.Export;
using Prism.Events;

namespace Luminar.DAM.Core.Models.MainContent
{
    /// <summary>
    /// Модель действий пользователя в главном окне
    /// </summary>
    class ActionUserModel
    {
        #region Константы

        /// <summary>
        /// Required: a null value throws in the constructor. Used to build export providers for
        /// gallery photos.
        /// </summary>
        private readonly IPathsProvider _pathsProvider;

        #endregion

        #region Приватные поля

        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Created once in Init and reused for every email share.
        /// </summary>
        private EmailShareModel _emailShareModel;

        private readonly DAMContainer _container;
        private readonly IApplicationInfo _applicationInfo;
        private readonly IImageWriterWrapper _imageWriter;

        #endregion

        #region Конструктор

        /// <summary>
        /// Модель действий пользователя в главном окне
        /// </summary>
        public ActionUserModel(IPathsProvider pathsProvider, DAMContainer container, IApplicationInfo applicationInfo, IImageWriterWrapper imageWriter)
        {
            _pathsProvider = pathsProvider.OrThrowIfNull(nameof(pathsProvider));

            _container = container;
            _eventAggregator = EventContainer.EventInstance.EventAggregator;
            _applicationInfo = applicationInfo;
            _imageWriter = imageWriter;
            // Subscriptions are made here, so each instance handles share events from the moment
            // it is constructed.
            Init();
        }

        #endregion

        #region Приватные методы

        /// <summary>
        /// Метод инициализации
        /// </summary>
        private void Init()
        {
            _emailShareModel = new EmailShareModel(_applicationInfo, _imageWriter);
            // ThreadOption.UIThread delivers both events on the UI thread, where the popup view is
            // created.
            _eventAggregator.GetEvent<PopupShareExecuteEvent>().Subscribe(OnPopupShareExecuteEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<ShareByEmail>().Subscribe(OnShareEmailExecuteEvent, ThreadOption.UIThread);
        }

        /// <summary>
        /// Обработчик события для вызова действия Share
        /// </summary>
        /// <param name="isShow">true - если нужно показать меню</param>
        private void OnPopupShareExecuteEvent(bool isShow)
        {
            // A false value is ignored.
            if (isShow)
            {
                DisplayPopupShare();
            }
        }

        /// <summary>
        /// Обработчик события для вызова действия Share
        /// </summary>
        private void OnShareEmailExecuteEvent()
        {
            Analytics.Send(AnalyticsEventsEnum.SharePlugin_Email_ClickToSend);

            // The current module picks the source: the selected photo in the gallery, and the open
            // document elsewhere.
            if (NavigationManager.Instance.GetCurrentModule() == NavigationToViewEnum.Gallery)
            {
                ShareToMailGalleryExecute();
            }
            else
            {
                ShareToMailExecute();
            }

            // Published after either branch, including when no photo or document was available and
            // nothing was sent.
            RaiseExportFinished();
        }

        /// <summary>
        /// Отправка документов по почте
        /// </summary>
        private void ShareToMailExecute()
        {
            ILuminarImageDocument document = _container?.CurrentImageDocument;

            if (document != null)
            {
                _emailShareModel.ShareImage(document);
            }
        }

        /// <summary>
        /// Отправка документов по почте
        /// </summary>
        private void ShareToMailGalleryExecute()
        {
            DAMExportInformationProvider infoProvider = GetSelectedImageInfoProvider();

            if (infoProvider != null)
            {
                // Passes no document, only the provider built from the selected photo.
                _emailShareModel.ShareImage(null, infoProvider);
            }
        }

        /// <summary>
        /// Отображение всплывающего окна шаринга
        /// </summary>
        private void DisplayPopupShare()
        {
            var view = new Common.Sharing.Views.SelectActionView();
            // Fixed size and offsets place the popup against the element named ButtonShareImages.
            view.PopupInfo = new PopupInfo
            {
                Width = 207,
                Height = 163,
                StartBlurPoint = new System.Windows.Point(8, 3),
                HorizontalOffset = 88,
                VerticalOffset = -203,
                IsCornerAtTop = true,
                CornerHorizontalOffset = 112,
                UIElementName = "ButtonShareImages",
            };

            // The popup host receives the view through this event.
            _eventAggregator.GetEvent<PopupEnableChangedEvent>().Publish(view);
        }

        /// <summary>
        /// Получает провайдер представителя экспортируемой фотографии из контейнера
        /// </summary>
        /// <returns></returns>
        private DAMExportInformationProvider GetSelectedImageInfoProvider()
        {
            IDAMImageModel imageModel = GetSelectedImageModel();
            if (imageModel == null)
            {
                // With no selection the result is null, and the email share is skipped.
                return null;
            }

            return new DAMExportInformationProvider(imageModel, _pathsProvider);
        }

        /// <summary>
        /// Возвращает выбранную модель
        /// </summary>
        /// <returns>модель или null</returns>
        private IDAMImageModel GetSelectedImageModel()
        {
            // Null when the container, its gallery manager or the selection is missing.
            return _container?.GalleryManager?.CurrentSelectedModel;
        }

        /// <summary>
        /// Передача событие об завершении экспорта
        /// </summary>
        private void RaiseExportFinished()
        {
            _eventAggregator.GetEvent<ExportFinished>().Publish(ExportResultEnum.Success);
        }

        #endregion
    }
}
