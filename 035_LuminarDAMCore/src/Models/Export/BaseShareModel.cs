/*
 * Exports one gallery image to a JPEG file on a background thread, for share targets that subclass
 * it and then act on that file. ExportImageAsync either reuses the composer held in storage or
 * builds a new one. It then hooks a handler to the composer's ExportRequested, starts
 * GenerateDataForExport, and blocks its worker thread on _stopWaitHandle until the handler has
 * written the file. The handler writes through OnExportRequested, ConfigureExportParameters and
 * SaveImageJpg. The export path and provider are instance fields set by the call and read later by
 * the handler. After the export, subclasses call HideProgress and RaiseExportFinished.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Common.Core.Interfaces;
using Common.Core.Models.Export;
using Common.Files.Export;
using Common.Files.Helpers;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Common.Interfaces;
using Common.Infrastructure.Common.Loggers;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.DataModels.Export.Enums;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.ExportEvents;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Managers;
using static Common.Infrastructure.Logics.EventContainer;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Logics.Special;
using Common.Settings;
using Common.Sharing.DataModels;
using Common.Web.Cloud.DataModels;
using Common.Web.Cloud.Services;
using Common.Web.Helpers;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces;
using Prism.Events;
using Luminar.DAM.Infrastructure.Interfaces;

namespace Luminar.DAM.Core.Models.Export;

public abstract class BaseShareModel
{
    public event Action<UploadResultDataModel> UploadFinished;
    public event Action UploadStarted;

    private readonly IImageComposerCreator _composerCreator;

    private readonly IImageComposerStorage _composerStorage;
    private readonly IImageWriterWrapper _imageWriter;
    protected readonly MainContainer _mainContainer;
    private readonly IToolsLocker _toolsLocker;
    private readonly IApplicationInfo _applicationInfo;
    private readonly IEventAggregator _eventAggregator;

    protected IImageComposer _currentComposer;
    private string _exportFilePath;
    private IExportInformationProvider _currentExportProvider;

    protected abstract AnalyticsEventsEnum ShareSuccessEvent { get; }
    /// <summary>
    /// Auto-reset, so each Set releases a single WaitOne and the handle is closed again for the
    /// next export on this instance.
    /// </summary>
    protected readonly AutoResetEvent _stopWaitHandle = new(false);

    protected BaseShareModel(MainContainer mainContainer, IApplicationInfo applicationInfo,
        IImageWriterWrapper imageWriter, IImageComposerCreator composerCreator, IImageComposerStorage composerStorage,
        IToolsLocker toolsLocker)
    {
        _applicationInfo = applicationInfo;
        _imageWriter = imageWriter;
        _mainContainer = mainContainer;
        _composerCreator = composerCreator;
        _composerStorage = composerStorage;
        _toolsLocker = toolsLocker;
        _eventAggregator = EventInstance.EventAggregator;
    }

    protected void HideProgress()
    {
        _eventAggregator.GetEvent<HideProgress>().Publish();
    }

    /// <param name="exportFilePath">Полный путь к файлу. Например к временной папке "..\Local\Temp\foto.jpg"</param>
    /// <param name="model">Модель изображения из галлереи.</param>
    /// <param name="provider">Провайдер DAM.</param>
    /// <param name="showProgress">Говорит нужно ли показывать прогресс. По умолчанию <see cref="bool"/> = true. </param>
    protected Task ExportImageAsync(string exportFilePath, IDAMImageModel model, IExportInformationProvider provider,
        IDAMCatalogPathsProvider catalogPathsProvider, ICacheManager cacheManager, bool showProgress = true, bool useDefaultSettings = false,
        bool isEdited = true)
    {
        if (showProgress)
        {
            ShowProgress(Common.Sharing.Resources.ShareStrings.ProgressExportImage);
        }

        return Task.Run(() =>
        {
            _exportFilePath = exportFilePath;
            _currentExportProvider = provider;

            // The export targets the provider's original pixel size, not the preview size; the
            // same size is rebuilt in OnExportRequested for the export parameters.
            var size = new IntSize(provider.OriginalImageWidth, provider.OriginalImageHeight);

            _currentComposer = _composerStorage?.CurrentImageComposer;

            // The open composer is reused only when isEdited is true and it holds the same image
            // (matching Guid); with isEdited false a fresh composer is always built from the
            // gallery image.
            if (!isEdited || _currentComposer?.ImageGuid != model?.Guid)
            {
                 _currentComposer = _composerCreator.CreateComposerForGalleryImage(model, catalogPathsProvider, cacheManager);
            }
            else
            {
                _toolsLocker.LockToolsForCurrentComposer(false);
            }
                 

            // When no composer is available, the task ends without writing anything, so callers
            // must check that the file exists before using it.
            if (_currentComposer != null)
            {
                // Writes the file, unsubscribes so a later ExportRequested does not export again,
                // then releases the waiting thread, after which a next export may replace
                // _currentComposer.
                void Handler(IExportImageInfo imageInfo)
                {
                    OnExportRequested(imageInfo, useDefaultSettings);
                    // Kept so CleanComposer gets the composer that did this export; CleanComposer
                    // leaves the one in storage alone, so a reused, open composer is not shut
                    // down.
                    var oldComposer = _currentComposer;

                    if (_currentComposer != null)
                    {
                        _currentComposer.ExportRequested -= Handler;
                        CleanComposer(oldComposer).DontAwait();
                        oldComposer = null;
                    }

                    _stopWaitHandle.Set();
                }

                // Attached before generation starts, so an export that completes quickly still
                // reaches it.
                _currentComposer.ExportRequested += Handler;
                _currentComposer.GenerateDataForExport(size, false, !_applicationInfo.IsChineseVersion, null);
                // Blocks a thread-pool thread, not the caller; if ExportRequested never fires,
                // this task never completes.
                _stopWaitHandle.WaitOne();
            }
        });
    }

    protected virtual void OnExportRequested(IExportImageInfo imageInfo, bool useDefaultSettings)
    {
        // Passing null instead of the saved export parameters makes GetDefaultParameters work from
        // its defaults.
        var currentSettings = useDefaultSettings ? null : CommonSettings.Instance.ExportParameters.Clone();

        var exportParams = ExportParameters.GetDefaultParameters(currentSettings,
            new IntSize(_currentExportProvider.OriginalImageWidth, _currentExportProvider.OriginalImageHeight));
        // Format and paths are forced after the defaults are built, and ConfigureExportParameters
        // runs afterwards, so a subclass can still override them.
        exportParams.FileFormat = FileFormats.Jpg;
        exportParams.ExportFilePath = _exportFilePath;
        exportParams.FilePathOriginalMiddle = _currentExportProvider.OriginalImagePath;
        ConfigureExportParameters(exportParams);

        // The result is ignored; a failed save is only logged, and callers notice it through the
        // missing file.
        SaveImageJpg(imageInfo, exportParams);
    }
    
    /// <summary>
    /// Lets a share set its own export settings over those above.
    /// </summary>
    protected virtual void ConfigureExportParameters(ExportParameters parameters)
    {
    }

    /// <summary>
    /// Uploads the exported file to the address the print lab gave for it.
    /// </summary>
    protected static Task UploadFileAsync(PrintingUploadUrlResponse uploadResult, Stream stream, PrintingUploadService uploadService,
        CancellationToken token)
    {
        return uploadService.UploadToPresignedUrlAsync(uploadResult.UploadUri, stream, token);
    }

    /// <summary>
    /// Returns a path in the system temp folder with the name's extension replaced by .jpg, e.g.
    /// "foto.png" gives "&lt;temp&gt;\foto.jpg"; null for an empty name or an unwritable temp
    /// folder.
    /// </summary>
    protected static string GetTempAttachmentPath(string fileName)
    {
        if (string.IsNullOrEmpty(fileName))
        {
            return null;
        }

        string directoryPath = Path.GetTempPath();
        if (!FileSystemHelper.IsDirectoryWritable(directoryPath, false))
        {
            return null;
        }
        
        var tempFilePath = Path.Combine(directoryPath, Path.GetFileNameWithoutExtension(fileName) + ".jpg");
        // Removing any earlier file means a later File.Exists check reflects only the current
        // export.
        FileSystemHelper.DeleteFile(tempFilePath);
        return tempFilePath;
    }
    
    protected void RaiseExportFinished(bool canShowActivation = true)
    {
        Analytics.Send(ShareSuccessEvent);
        // Always reports Success; callers raise this only after their own work on the exported
        // file.
        _eventAggregator.GetEvent<ExportFinished>().Publish(new ExportResult(ExportResultEnum.Success, canShowActivation));
    }

    private void ShowProgress(string message)
    {
        ShowProgress(new BlockingProgressInfo(message));
    }

    protected void ShowProgress(BlockingProgressInfo progressInfo)
    {
        _eventAggregator.GetEvent<ShowProgress>()
            .Publish(progressInfo);
        // Blocks until the dispatcher has run an empty action, right after the progress event is
        // published.
        Application.Current?.Dispatcher.Invoke(() => { });
    }

    private bool SaveImageJpg(IExportImageInfo imageInfo, ExportParameters parameters)
    {
        try
        {
            // A new exporter is created for each save; any exception is logged as a warning and
            // turned into false.
            var imageExporter = new ImageExporter(_applicationInfo, _imageWriter);

            imageExporter.Export(imageInfo, parameters);

            return true;
        }
        catch (Exception ex)
        {
            Log.Warning(ex);
            return false;
        }
    }

    protected async Task CleanComposer(IImageComposer composer)
    {
        // The composer held in storage is never cleaned here, only ones built for a single export.
        if (composer != _composerStorage.CurrentImageComposer)
        {
            // Returns to the caller before shutdown, so the export handler reaches
            // _stopWaitHandle.Set without waiting for cleanup.
            await Task.Yield();

            composer.CleanComposer();
            composer.ShutDown();
            composer.Dispose();
        }
    }
}
