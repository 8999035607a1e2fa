/*
 * Exports photos to temporary JPEG files and sends them to a connected device. ExportImages drives
 * one run. StartExport recreates the temp folder and resets the per-run state. A background task
 * then asks the image composer to generate export data for each photo and blocks on an
 * AutoResetEvent until the composer's ExportRequested handler has written the JPEG and set it.
 * SendImagesAsync passes the saved paths to the device model, and its FileSent events are counted.
 * A CancelProgress event sets a shared flag that is checked between steps and aborts the transfer,
 * and FinishExport always runs to delete the folder, hide progress and detach handlers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Core.Models.Export;
using Common.Files.Export;
using Common.Files.Helpers;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.DataModels.Export.Enums;
using Common.Infrastructure.DataModels.Export.Models;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.ExportEvents;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Models;
using Common.Localizer.Helpers;
using Common.Settings;
using Common.Sharing.DataModels;
using Common.Sharing.Resources;
using Common.Web.Helpers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Storages;
using Prism.Events;
using System.Windows;

namespace Luminar.DAM.Core.Models.Export
{
    /// <summary>
    /// One instance handles one export run at a time. The fields after the services hold per-run
    /// state, which StartExport resets and which is shared by the caller's thread, the background
    /// export task and the device and composer event handlers.
    /// </summary>
    public class DeviceShareModel
    {
        #region Поля

        /// <summary>
        /// Supplies CurrentImageComposer, whose ExportRequested event delivers the rendered data;
        /// the current composer changes whenever _composerCreator builds one for a photo.
        /// </summary>
        private readonly IImageComposerStorage _composerStorage;

        private readonly IImageComposerCreator _composerCreator;
        
        private readonly IApplicationInfo _applicationInfo;
        private readonly IImageWriterWrapper _imageWriter;

        /// <summary>
        /// Подписка на события
        /// </summary>
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Прокси к диспетчеру UI приложения
        /// </summary>
        private readonly IDispatcher _dispatcher;

        /// <summary>
        /// Хранилище данных DAM
        /// </summary>
        private readonly DAMStorage _damStorage;

        private readonly IDeviceModel _deviceModel;

        /// <summary>
        /// Создает диалоги
        /// </summary>
        private readonly IDialogCreator _dialogCreated;

        /// <summary>
        /// Auto-reset: each Set releases one WaitOne on the background task and then closes again.
        /// A Set made before the WaitOne stays signalled, so a handler that fires before the wait
        /// begins still releases it.
        /// </summary>
        private AutoResetEvent _stopWaitHandle = new AutoResetEvent(false);

        /// <summary>
        /// Written by the background task before generation starts and read by the ExportRequested
        /// handler, which receives only image data and needs the provider for the file name, size
        /// and orientation.
        /// </summary>
        private IExportInformationProvider _currentExportProvider;

        /// <summary>
        /// Paths of JPEGs saved successfully in this run. It is the list sent to the device, the
        /// total compared with _filesSent, and the set checked for name clashes in
        /// GetTempAttachmentPath.
        /// </summary>
        private List<string> _exportsFiles;

        /// <summary>
        /// Distinct names reported by the device's FileSent event during this run.
        /// </summary>
        private List<string> _filesSent;

        private string _exportDirectory;

        /// <summary>
        /// Previously reported name, so that repeated reports of the same file are counted once.
        /// </summary>
        private string _lastFileSent;

        /// <summary>
        /// Reporter of the progress dialog created last; ShareProgress replaces the export reporter
        /// so that FileSent ticks go to the sharing dialog.
        /// </summary>
        private ExportProgressReporter _reporter;

        /// <summary>
        /// Set by OnCancelProgress and cleared in StartExport; checked between photos and before
        /// sending.
        /// </summary>
        private bool _isCancel;

        /// <summary>
        /// Keeps ExportImages from starting a second run while one is active.
        /// </summary>
        private bool _isExporting;

        #endregion

        #region Конструктор

        /// <summary>
        /// Модель отправки изображений на устройство
        /// </summary>
        public DeviceShareModel(DAMStorage storage,
            IApplicationInfo applicationInfo,
            IDialogCreator dialogCreated,
            IPathsProvider pathsProvider, 
            IEventAggregator eventAggregator, 
            IDispatcher dispatcher,
            IImageComposerStorage imageComposerStorage,
            IImageComposerCreator composerCreator,
            IDeviceModel deviceModel,
            IImageWriterWrapper imageWriter)
        {
            _applicationInfo = applicationInfo;
            _eventAggregator = eventAggregator;
            _dispatcher = dispatcher;
            _damStorage = storage;
            _composerStorage = imageComposerStorage;
            _composerCreator = composerCreator;
            _deviceModel = deviceModel;
            _dialogCreated = dialogCreated;
            _imageWriter = imageWriter;
            // Temp folder named after the application data folder with " Share" appended, e.g.
            // "App" gives "App Share" under the temp path; the whole folder is deleted at the
            // start and end of each run.
            _exportDirectory = Path.Combine(Path.GetTempPath(), pathsProvider.GetApplicationDataFolderName() + " Share");
            // Subscribed for the instance's lifetime, so a cancel from the progress dialog reaches
            // a running export at any stage.
            _eventAggregator.GetEvent<CancelProgress>().Subscribe(OnCancelProgress);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Экспорт выделенных в галерее фотографий
        /// </summary>
        /// <param name="infoProviders"></param>
        public async Task ExportImages(IEnumerable<DAMExportInformationProvider> infoProviders)
        {
            // A call made while a run is active returns at once without exporting anything.
            if (_isExporting)
            {
                return;
            }

            StartExport();

            // Everything after StartExport runs in the try, so an exception still clears the flag
            // and detaches the FileSent handler before it reaches the caller.
            try
            {
                Analytics.Send(AnalyticsEventsEnum.SharePlugin_Device_ClickToSend, (infoProviders.Count(), _deviceModel.ConnectionHash));

                // Exactly one photo takes the single-image path, which works from the gallery
                // selection's composer; any other count, including zero, takes the per-photo loop.
                if (infoProviders != null && infoProviders.Count() == 1)
                {
                    await HandleExport(infoProviders).FreeContext();
                }
                else
                {
                    await HandleMultiExport(infoProviders).FreeContext();
                }

                if (!_isCancel)
                {
                    // Only files that were saved successfully are sent.
                    await SendImagesAsync(_exportsFiles).FreeContext();
                }

                // A shortfall means the device confirmed fewer files than were saved. For example,
                // 3 saved and 2 reported shows the connection-lost dialog; after a cancel the
                // dialog is skipped.
                if (!_isCancel && _filesSent.Count != _exportsFiles.Count)
                {
                    ShowConnectionLostDialog();
                }
            }
            finally
            {
                FinishExport();
            }
        }

        #endregion

        #region Обработчики событий

        public event Action<UploadResultDataModel> UploadFinished;
        public event Action UploadStarted;

        #endregion

        #region Private methods
        
        /// <summary>
        /// Рисует диалог потери соединения с устройством
        /// </summary>
        private void ShowConnectionLostDialog()
        {
            // The dialog is created on the UI thread through the dispatcher.
            _dispatcher.Invoke(() =>
            {
                _dialogCreated.ConnectionLostDialog();
            });
        }

        /// <summary>
        /// Начать экспорт
        /// </summary>
        private void StartExport()
        {
            // Deleting before creating discards files left over from an earlier run, so the folder
            // contents and _exportsFiles start out in step.
            CleanTemp();
            CreateTemp();

            _exportsFiles = new List<string>();
            _filesSent = new List<string>();
            _isCancel = false;
            _isExporting = true;
            _lastFileSent = string.Empty;

            // Attached for each run and detached in FinishExport, so FileSent reports arriving
            // between runs are not counted.
            _deviceModel.FileSent += OnFileSent;

            EventContainer.EventInstance.EventAggregator.GetEvent<ExportStarted>().Publish();
        }

        /// <summary>
        /// Закончить экспорт
        /// </summary>
        private void FinishExport()
        {
            // Runs from the finally block in ExportImages, so the temp JPEGs are deleted and the
            // progress dialog hidden even after an exception or a cancel. ExportFinished is
            // published with Success in every case.
            CleanTemp();
            HideProgress();
            _isExporting = false;
            _deviceModel.FileSent -= OnFileSent;

            EventContainer.EventInstance.EventAggregator.GetEvent<ExportFinished>().Publish(ExportResultEnum.Success);
        }

        /// <summary>
        /// Показать модальное окно с сообщением о процессе
        /// </summary>
        /// <param name="message">текст сообщения</param>
        private void ShowProgress(string message)
        {
            // Message-only dialog used on the single-photo path. Unlike the overload below, it
            // creates no reporter, so _reporter keeps its previous value.
            _eventAggregator.GetEvent<ShowProgress>().Publish(new BlockingProgressInfo(message));
            _dispatcher.Invoke(() => { });
        }

        /// <summary>
        /// Показать модальное окно с сообщением о процессе
        /// </summary>
        /// <param name="token">отмена экспорта</param>
        /// <param name="itemsCount">количество файлов для экспорта</param>
        private ExportProgressReporter ShowProgress(CancellationTokenSource token, int itemsCount = 1)
        {
            // Creates a fresh reporter sized to the photo count; each handled photo advances it by
            // one through ShareImageJpg.
            BlockingProgressInfo progressInfo = new BlockingProgressInfo(TranslatorExtension.Translate("Exporting"), false, token);
            progressInfo.SetTotalItems(itemsCount);

            _reporter = new ExportProgressReporter(progressInfo);
            _reporter.SetTotalCount(itemsCount);

            _eventAggregator.GetEvent<ShowProgress>().Publish(progressInfo);
            _dispatcher.Invoke(() => { });

            return _reporter;
        }

        /// <summary>
        /// Показать модальное окно с сообщением о процессе
        /// </summary>
        /// <param name="token">отмена экспорта</param>
        /// <param name="itemsCount">количество файлов для экспорта</param>
        private void ShareProgress(CancellationTokenSource token, int itemsCount = 1)
        {
            // Dialog for the transfer stage. Its reporter is advanced by OnFileSent, one step per
            // distinct file name.
            BlockingProgressInfo progressInfo = new BlockingProgressInfo(TranslatorExtension.Translate("Sharing"), false, token);
            progressInfo.SetTotalItems(itemsCount);

            _reporter = new ExportProgressReporter(progressInfo);
            _reporter.SetTotalCount(itemsCount);

            _eventAggregator.GetEvent<ShowProgress>().Publish(progressInfo);
            _dispatcher.Invoke(() => { });
        }

        /// <summary>
        /// Закрывает модальное окно с сообщением о процессе
        /// </summary>
        private void HideProgress()
        {
            _eventAggregator.GetEvent<HideProgress>().Publish();
        }

        private Task SendImagesAsync(List<string> exportsFiles)
        {
            // The dialog is shown before the connection check, so it appears even when the user is
            // then asked to connect.
            ShareProgress(new CancellationTokenSource(), exportsFiles.Count);

            // With no device connected, the connect dialog is shown first and the connection is
            // checked again afterwards. If the device is still disconnected, nothing is sent and
            // ExportImages then sees zero sent files.
            if (!_deviceModel.IsDeviceConnected)
            {
                _dispatcher.Invoke(() =>
                {
                    return _dialogCreated.ShowConnectToDeviceDialog(_deviceModel, _dispatcher, _dialogCreated, true);
                });

                if (!_deviceModel.IsDeviceConnected)
                {
                    return Task.CompletedTask;
                }
            }

            // ExportImages awaits this task before comparing the sent count with the saved count.
            return _deviceModel.SendFileToDeviceAsync(exportsFiles);
        }

        /// <summary>
        /// Экспорт в jpg
        /// </summary>
        /// <param name="exportImageInfo"></param>
        private bool ShareImageJpg(IExportImageInfo exportImageInfo, IExportInformationProvider provider)
        {
            // Stays false when there is no provider, and no progress is reported in that case.
            bool result = false;

            if (provider != null)
            {
                // Null when the name is empty or the folder is not writable (see
                // GetTempAttachmentPath).
                string exportFilePath = GetTempAttachmentPath(provider.ExportFileName);

                // Starts from the default export settings at the photo's original size, then
                // forces JPEG output, the temp path and the provider's flip and rotation.
                ExportParameters exportParameters = ExportParameters.GetDefaultParameters(CommonSettings.Instance.ExportParameters, new Common.ImageProcessing.Primitives.IntSize(provider.OriginalImageWidth, provider.OriginalImageHeight));
                exportParameters.FlipRotateInfo = provider.FlipRotateInfo;
                exportParameters.FileFormat = FileFormats.Jpeg;
                exportParameters.ExportFilePath = exportFilePath;

                result = SaveImageJpg(exportImageInfo, provider.Document, exportParameters);

                // Progress advances by one for each handled photo, whether or not the save
                // succeeded.
                _reporter?.ReportProgress(1);
            }

            return result;
        }

        /// <summary>
        /// Обработка экспорта
        /// </summary>
        /// <returns></returns>
        private Task HandleExport(IEnumerable<DAMExportInformationProvider> infoProviders)
        {
            ShowProgress(ShareStrings.ProgressExportImage);

            return Task.Run(() =>
            {
                // Only the first provider is used; ExportImages routes exactly one here.
                DAMExportInformationProvider provider = infoProviders.FirstOrDefault();
                _currentExportProvider = provider;

                Common.ImageProcessing.Primitives.IntSize originalSize = new Common.ImageProcessing.Primitives.IntSize(provider.OriginalImageWidth, provider.OriginalImageHeight);

                // The composer is rebuilt only when it belongs to a different image than the
                // gallery selection. If the selection has no Guid, the current composer is used as
                // it is.
                if (_damStorage.SelectedModel?.Guid != null)
                {
                    if (_composerStorage?.CurrentImageComposer?.ImageGuid != _damStorage.SelectedModel?.Guid)
                    {
                        _composerCreator.CreateComposerForGalleryImage(_damStorage.SelectedModel);
                    }
                }
                // Attached before generation starts, so an export that completes quickly still
                // reaches it.
                _composerStorage.CurrentImageComposer.ExportRequested += OnExportRequested;
                _composerStorage.CurrentImageComposer.GenerateDataForExport(originalSize, false);

                // Blocks this pool thread, not the UI, until OnExportRequested sets the handle.
                _stopWaitHandle.WaitOne();
            });
        }

        /// <summary>
        /// Обработка экспорта
        /// </summary>
        /// <returns></returns>
        private Task HandleMultiExport(IEnumerable<DAMExportInformationProvider> infoProviders)
        {
            // Progress is sized to the number of photos, and each ShareImageJpg call advances it
            // by one.
            ShowProgress(new CancellationTokenSource(), infoProviders.Count());

            return Task.Run(() =>
            {
                foreach (var provider in infoProviders)
                {
                    // Cancel is checked only between photos, so a photo whose generation has
                    // already started is finished first.
                    if (_isCancel)
                    {
                        return;
                    }

                    _currentExportProvider = provider;
                    IDAMImageModel imageModel = provider.ImageModel;
                    // A new composer is created for every photo, so CurrentImageComposer renders
                    // this provider's image before the handler is attached to it.
                    _composerCreator.CreateComposerForGalleryImage(imageModel);

                    Common.ImageProcessing.Primitives.IntSize originalSize = new Common.ImageProcessing.Primitives.IntSize(provider.OriginalImageWidth, provider.OriginalImageHeight);
                    _composerStorage.CurrentImageComposer.ExportRequested += OnMultiExportRequested;

                    _composerStorage.CurrentImageComposer.GenerateDataForExport(originalSize, false);

                    // Waits until OnMultiExportRequested has saved this photo before moving to the
                    // next one, so _currentExportProvider is not overwritten while the handler is
                    // reading it.
                    _stopWaitHandle.WaitOne();
                }
            });
        }

        private void OnMultiExportRequested(IExportImageInfo exportImageInfo)
        {
            try
            {
                ShareImageJpg(exportImageInfo, _currentExportProvider);

                // The handler detaches itself so that one request produces one file. This comes
                // before the release, while CurrentImageComposer is still this photo's composer.
                _composerStorage.CurrentImageComposer.ExportRequested -= OnMultiExportRequested;
                // Releases the loop only after the file is saved and the handler removed.
                _stopWaitHandle.Set();
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Выполнить экспорт в файл выбранного формата
        /// </summary>
        /// <param name="imageData"></param>
        private void OnExportRequested(IExportImageInfo imageData)
        {
            // Saves the JPEG and then releases the wait in HandleExport.
            ShareImageJpg(imageData, _currentExportProvider);

            _stopWaitHandle.Set();
            // Detached after the first request, so a later export from the same composer does not
            // write another file for this run.
            _composerStorage.CurrentImageComposer.ExportRequested -= OnExportRequested;
        }

        private void OnFileSent(string fileName)
        {
            // Compared only with the previous name. Reports a.jpg, a.jpg, b.jpg add two entries
            // and two progress steps, while a.jpg, b.jpg, a.jpg add three.
            if (!fileName.Equals(_lastFileSent))
            {
                _reporter?.ReportProgress(1);
                _lastFileSent = fileName;
                _filesSent.Add(fileName);
            }
        }

        /// <summary>
        /// Сохранить JPEG файл
        /// </summary>
        /// <param name="exportImage"></param>
        /// <param name="document"></param>
        /// <param name="parameters"></param>
        private bool SaveImageJpg(IExportImageInfo exportImage, IImageDocument document, ExportParameters parameters)
        {
            try
            {
                // A new exporter is used for each photo with CancellationToken.None, so a cancel
                // does not interrupt a photo that is already being written.
                ImageExporter exporter = new ImageExporter(_applicationInfo, _imageWriter);
                exporter.Export(exportImage, parameters, CancellationToken.None, document);
                // Recorded only after Export returns without throwing. A failed photo is logged
                // and left out of both the send list and the count checked after sending.
                _exportsFiles.Add(parameters.ExportFilePath);
                return true;
            }
            catch (Exception e)
            {
                Log.Warning(e);
                return false;
            }
        }

        private void OnCancelProgress()
        {
            _isCancel = true;
            // Besides setting the flag, stops any device transfer already in progress.
            _deviceModel.AbortCurrentTransfer();
        }

        /// <summary>
        /// Получить путь к папке временного экспорта.
        /// </summary>
        /// <param name="fileName">Имя файла для экспорта.</param>
        /// <returns>Путь к временному файлу для экспорта.</returns>
        private string GetTempAttachmentPath(string fileName)
        {
            // Returns null for an empty name and for a folder that cannot be written; both cases
            // skip the name search.
            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }
            string path = _exportDirectory;

            // допускается экспорт на запись
            if (!FileSystemHelper.IsDirectoryWritable(path, false))
            {
                return null;
            }

            try
            {
                // The extension is replaced, so IMG_01.png becomes IMG_01.jpg. A name already
                // written in this export (IMG_01.jpg beside IMG_01.png) takes a numbered suffix,
                // IMG_01_1.jpg, so neither photo overwrites the other.
                path = Path.Combine(path, (Path.GetFileNameWithoutExtension(fileName) ?? fileName) + ".jpg");
                for (int i = 1; _exportsFiles.Contains(path, StringComparer.OrdinalIgnoreCase); i++)
                {
                    path = Path.Combine(_exportDirectory, (Path.GetFileNameWithoutExtension(fileName) ?? fileName) + "_" + i + ".jpg");
                }
                // Removes any file already at the chosen path. An exception anywhere in this block
                // is ignored, and path keeps the last value assigned to it.
                FileSystemHelper.DeleteFile(path);
            }
            catch
            {
                // ignored
            }

            return path;
        }

        /// <summary>
        /// Очистить временную папку экспорта
        /// </summary>
        private void CleanTemp()
        {
            // Deletes the folder together with every file in it.
            DirectoryOperationsHelper.SafeDeleteDirectory(_exportDirectory);
        }

        /// <summary>
        /// Создает временную папку для фотки экспорта
        /// </summary>
        private void CreateTemp()
        {
            DirectoryOperationsHelper.CreateDirectory(_exportDirectory);
        }

        #endregion
    }
}
