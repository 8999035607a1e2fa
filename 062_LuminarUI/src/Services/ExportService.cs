/*
 * Exports a selection of catalog images to disk, one image at a time, and reports progress,
 * results and analytics. ExportSelectedImagesAsync builds export providers on a background task
 * and asks for a target file or folder. For each image it awaits ProcessImageInternalAsync, which
 * gets a composer, waits for its ExportRequested render data and then either saves a DNG through
 * the composer or queues the image on ExportImageService. The fields _cts, _reporter,
 * _exportedDataModel and _totalExportStopwatch hold the state of one run and are shared with the
 * OnImageExported event handler. They are created before the image loop and cleared in its finally
 * block.
 */
using Common.Core.Interfaces;
using Common.Enums.Analytics;
using Common.Files.Export;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Errors;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.DataModels.Export.Enums;
using Common.Infrastructure.DataModels.Export.Models;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Enums.Analytics;
using Common.Infrastructure.Events.ExportEvents;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Loggers;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Models;
using Common.Localizer.Helpers;
using Common.Settings;
using Common.Web.DataModels;
using Common.Web.Helpers;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Export;
using Luminar.DAM.Infrastructure.Interfaces;
using Luminar.UI.DataModels;
using Luminar.UI.Enums;
using Luminar.UI.Interfaces;
using Luminar.UI.Managers;
using Luminar.UI.ViewModels.Dialogs;
using Microsoft.Win32;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ExportParameters = Common.Files.Export.ExportParameters;

namespace Luminar.UI.Services;

/// <summary>
/// One instance keeps the state of a run in fields, so each call to ExportSelectedImagesAsync
/// reassigns them and its finally block clears them.
/// </summary>
public class ExportService : IExportService, IExportDialog
{
    private readonly IEventAggregator _eventAggregator;
    /// <summary>
    /// Shared key that pairs the performance logger's start entry with its end or cancel entry for
    /// the same run.
    /// </summary>
    private const string ExportPhaseString = "ExportImages";
    private readonly IImageComposerCreator _composerCreator;
    private readonly IImageComposerStorage _composerStorage;
    private readonly INavigationManager _navigationManager;
    private readonly IDialogCreator _dialogCreator;
    private readonly IPerformanceLogger _perfLogger;
    private readonly IPluginManager _pluginManager;
    private readonly IPluginHelper _pluginHelper;
    private readonly IPathValidator _pathValidator;
    private readonly ExportImageService _exportImageService;
    private readonly MainContainer _mainContainer;
    private readonly IDAMPathsProvider _damPathsProvider;
    private readonly IWatermarkService _watermarkService;
    /// <summary>
    /// Every wait in this class registers on this token, so cancelling through the progress dialog
    /// ends whichever wait is pending. It is disposed and set to null when the run ends.
    /// </summary>
    private CancellationTokenSource _cts;
    /// <summary>
    /// Null outside a run. Callers use ?. so an ImageExported event that arrives after the run has
    /// ended changes nothing.
    /// </summary>
    private ExportProgressReporter _reporter;
    /// <summary>
    /// Collects per-image timing entries for one run. OnImageExported checks it for null before
    /// updating.
    /// </summary>
    private ExportDataModel _exportedDataModel;
    /// <summary>
    /// Measures the whole run. It is paused while ValidatePath runs so that time is not counted,
    /// and it is stopped in CheckAndSendAnalytics.
    /// </summary>
    private Stopwatch _totalExportStopwatch;
    /// <summary>
    /// Read once at construction. GenerateDataForExport receives its negation.
    /// </summary>
    private readonly bool _isChineseVersion;

    public ExportService(
        IPluginManager pluginManager,
        IPluginHelper pluginHelper,
        IPathValidator pathValidator,
        ExportImageService exportImageService,
        MainContainer mainContainer,
        IDAMPathsProvider damPathsProvider,
        IEventAggregator eventAggregator,
        IImageComposerCreator composerCreator,
        IImageComposerStorage composerStorage,
        INavigationManager navigationManager,
        IDialogCreator dialogCreator,
        IApplicationInfo applicationInfo,
        IWatermarkService watermarkService)
    {
        _watermarkService = watermarkService;
        _pluginManager = pluginManager;
        _pluginHelper = pluginHelper;
        _pathValidator = pathValidator;
        _exportImageService = exportImageService;
        _mainContainer = mainContainer;
        _damPathsProvider = damPathsProvider;
        _eventAggregator = eventAggregator;
        _composerCreator = composerCreator;
        _composerStorage = composerStorage;
        _navigationManager = navigationManager;
        _dialogCreator = dialogCreator;
        _perfLogger = LoggersFactory.CreatePerformanceLogger();

        // Stays subscribed for the lifetime of the service. The handler supplies progress and save
        // times for exports that go through the queue.
        _exportImageService.ImageExported += OnImageExported;
        _isChineseVersion = applicationInfo.IsChineseVersion;
    }

    public async Task ExportSelectedImagesAsync(ExportParametersType parametersType, ExportParameters exportParameters, IEnumerable<IDAMImageModel> models)
    {
        LuminarContainer container = _mainContainer.Current;
        // Without a current container there is nothing to export, and the method returns before
        // any progress UI appears.
        if (container == null) return;

        _eventAggregator.GetEvent<ShowProgress>().Publish(
            new BlockingProgressInfo("Preparing...".Translate()));

        // Metadata updates run on a thread-pool thread while the blocking "Preparing..." progress
        // is shown.
        List<IExportInformationProvider> infoProviders = await Task.Run(() =>
            PrepareProviders(container, models));

        _eventAggregator.GetEvent<HideProgress>().Publish();

        // An empty selection ends here after the progress UI is hidden. No ExportFinished event is
        // published.
        if (!infoProviders.Any()) return;

        Log.Info($"Start exporting: {DateTime.Now}");
        _pathValidator.ResetToDefault();
        // The validator's "apply to all" choice is offered only for batches. For example, 3
        // providers give true and 1 gives false.
        _pathValidator.CanApplyToAll = infoProviders.Count > 1;

        _exportedDataModel = new ExportDataModel { PhotosCount = infoProviders.Count };
        Analytics.Send(AnalyticsEventsEnum.ImagesExportStarted, infoProviders.Count);

        string? baseExportPath = null;
        // In plugin mode or for AfterFilterLab no dialog is shown and baseExportPath stays null.
        if (!_pluginManager.IsPluginMode && parametersType != ExportParametersType.AfterFilterLab)
        {
            if (infoProviders.Count == 1)
            {
                IExportInformationProvider provider = infoProviders.First();
                baseExportPath = ShowSaveFileDialog(provider, exportParameters);
            }
            else
            {
                baseExportPath = ShowFolderDialog();
            }

            // A cancelled or empty dialog result ends the run. The try/finally below has not been
            // entered yet, so the data model is cleared here instead.
            if (string.IsNullOrEmpty(baseExportPath))
            {
                _exportedDataModel = null;
                return;
            }
        }

        FileFormats format = exportParameters.FileFormat;
        // A missing Signature counts as disabled, with the default signature type.
        var watermark = ExportModeAnalytics.GetWatermarkValue(format, exportParameters.Signature?.IsEnabled ?? false,
                                                              exportParameters.Signature?.SignatureType ?? default);

        ExportModeAnalytics.SendStarted(infoProviders.Count, format, watermark);

        var batchStopwatch = Stopwatch.StartNew();
        int processedCount = 0;
        int savedCount = 0;
        int failedCount = 0;

        _totalExportStopwatch = Stopwatch.StartNew();
        _cts = new CancellationTokenSource();
        // The reporter also publishes a cancellable progress dialog that is tied to _cts.
        _reporter = CreateProgressReporter(_cts, infoProviders.Count);
        var exportedFileNames = new List<string>();

        try
        {
            _perfLogger.WriteLogStart(ExportPhaseString, true);

            foreach (IExportInformationProvider provider in infoProviders)
            {
                // Cancellation is checked between images. The image already in progress reacts
                // through its own token registrations.
                if (_cts.IsCancellationRequested) break;

                string path;
                if (infoProviders.Count == 1)
                {
                    // Single select export
                    path = baseExportPath;
                }
                else
                {
                    // Multi select export
                    string ext = GetFileExtension(exportParameters.FileFormat);
                    // For example, with Jpeg the export name "IMG_1.cr2" becomes "IMG_1.jpg"
                    // inside the chosen folder.
                    var exportFileName = Path.ChangeExtension(provider.ExportFileName, ext);
                    // When no folder dialog was shown, the directory stored in the export
                    // parameters is used.
                    path = Path.Combine(baseExportPath ?? exportParameters.ExportFileDirectoryPath, exportFileName);
                }

                // The same ExportParameters instance is changed for every image (file path,
                // original path and, for DNG, flip/rotate and rating). A value set for one image
                // remains until a later image overwrites it.
                exportParameters.FilePathOriginalMiddle = provider.OriginalImagePath;
                ExportImageResultEnum res = await ProcessImageInternalAsync(provider, exportParameters, path);

                processedCount++;

                // Skipped and UserCancel results only raise processedCount and send no per-image
                // analytics.
                switch (res)
                {
                    case ExportImageResultEnum.Saved:
                        savedCount++;
                        ExportModeAnalytics.SendSuccess(provider.OriginalImageGuid, format, exportParameters.ResizeType,
                                                        exportParameters.SharpenType, exportParameters.ColorSpace);
                        break;
                    case ExportImageResultEnum.RenderFailed:
                        failedCount++;
                        ExportModeAnalytics.SendFailed(provider.OriginalImageGuid, ExportFailReasonEnum.Unknown, format);
                        break;
                    case ExportImageResultEnum.SystemFailed:
                        failedCount++;
                        ExportModeAnalytics.SendFailed(provider.OriginalImageGuid, ExportFailReasonEnum.SystemError,
                                                       format);
                        break;
                }

                // The file name is added for every image whose ExportFilePath is non-empty,
                // whatever the result. The path is the validated one, or the one set before
                // validation if the image stopped earlier.
                if (!string.IsNullOrEmpty(exportParameters.ExportFilePath))
                {
                    string? fileName = Path.GetFileName(exportParameters.ExportFilePath);
                    exportedFileNames.Add(fileName);
                }
            }

            // A cancelled run is reported with a count of 0 even if some images were saved.
            // savedCount reaches only the analytics.
            if (_cts.IsCancellationRequested)
            {
                Log.Info("Export cancelled by user.");
                _perfLogger.WriteLogCancel(ExportPhaseString);
                ExportModeAnalytics.SendCancelExporting(infoProviders.Count, savedCount);
                // User cancel
                Finish(ExportResultEnum.UserCancel, 0, string.Empty);
                NavigateToPrevious();
                return;
            }

            Log.Info($"Finish exporting: {DateTime.Now}");
            Log.Info($"Total create composer time: {_exportedDataModel.AllPhotosMiplCreateComposerTimeTotal}");
            Log.Info($"Total processing time: {_exportedDataModel.AllPhotosMiplProcessingTimeTotal}");
            Log.Info($"Total save time: {_exportedDataModel.AllPhotosSaveTimeTotal}");
            Log.Info($"Total export time: {_exportedDataModel.TotalExportTime}");
            _perfLogger.WriteLogEnd(ExportPhaseString);

            // Completion analytics get the failure count and the run duration rounded to whole
            // seconds.
            ExportModeAnalytics.SendComplete(infoProviders.Count, failedCount, GetDurationSec(batchStopwatch), format);

            // Success
            Finish(ExportResultEnum.Success, infoProviders.Count, exportParameters.ExportFileDirectoryPath,
                   exportedFileNames.ToArray());
            NavigateToPrevious();
        }
        catch (Exception ex)
        {
            // Any exception ends the loop, so the remaining images are not attempted.
            _perfLogger.WriteLogCancel(ExportPhaseString);
            Log.Error("Unknown error during export", ex);

            // After a cancel, an exception is reported as a cancellation, for example the
            // OperationCanceledException thrown by ExportDngImages.
            if (_cts.IsCancellationRequested)
            {
                ExportModeAnalytics.SendCancelExporting(infoProviders.Count, savedCount);
            }
            else
            {
                // Mark unprocessed as failed
                foreach (IExportInformationProvider remaining in infoProviders.Skip(processedCount))
                {
                    failedCount++;
                    ExportModeAnalytics.SendFailed(remaining.OriginalImageGuid, ExportFailReasonEnum.SystemError, format);
                }

                ExportModeAnalytics.SendComplete(infoProviders.Count, failedCount, GetDurationSec(batchStopwatch),
                                                 format);
            }

            // Error
            Finish(ExportResultEnum.Error, 0, string.Empty);
            NavigateToPrevious();
        }
        finally
        {
            // Runs for every outcome once the loop's try has been entered, so parameters are saved
            // even after an error or a cancel. The per-run fields are then cleared so late events
            // are ignored.
            SaveExportParameters(exportParameters);
            _cts?.Dispose();
            _cts = null;
            _reporter = null;
            _exportedDataModel = null;
        }
    }

    /// <summary>
    /// Renders one image and saves it by format, returning the result for the loop's counters. A
    /// composer created for this export is shut down afterwards. The editor's current composer is
    /// left alone.
    /// </summary>
    private async Task<ExportImageResultEnum> ProcessImageInternalAsync(IExportInformationProvider provider, ExportParameters parameters, string filePath)
    {
        // Set before rendering so that path validation and the DNG extension change start from
        // this path.
        parameters.ExportFilePath = filePath;

        LuminarContainer container = _mainContainer.Current;
        (IExportImageInfo? info, ExportMetrics metrics, IImageComposer composer) =
            await GetExportImageInfoAsync(container, provider, parameters);

        // The composer is null only when no image model was found for the provider.
        if (composer == null)
            return ExportImageResultEnum.RenderFailed;

        try
        {
            // Info is null when the render wait was cancelled or when the composer delivered null.
            if (info == null)
            {
                return _cts.IsCancellationRequested ? ExportImageResultEnum.UserCancel : ExportImageResultEnum.Skipped;
            }

            _exportedDataModel.AllPhotosMiplCreateComposerTimeTotal += metrics.MiplCreateComposerTime;
            _exportedDataModel.AllPhotosMiplProcessingTimeTotal += metrics.MiplProcessingTime;
            // Adds this image's entry. A later save marks it as saved, and CheckAndSendAnalytics
            // compares the number of entries with PhotosCount.
            _exportedDataModel.ExportedImages.Add(GetCurrentImageTechnAnalytics(metrics));

            if (parameters.FileFormat == FileFormats.Dng)
            {
                return await ExecuteDngExportAsync(provider, parameters, metrics, composer);
            }
            else
            {
                return await ExecuteStandardExportAsync(provider, parameters, info, metrics);
            }
        }
        finally
        {
            if (composer != null && composer != _composerStorage.CurrentImageComposer)
            {
                await CleanComposer(composer);
            }
        }
    }

    /// <summary>
    /// Queues the rendered image on ExportImageService and waits on a TaskCompletionSource. The
    /// queue's completion callback sets it to true and cancellation sets it to false. Success is
    /// then read from exportData.IsSaved, not from the awaited value.
    /// </summary>
    private async Task<ExportImageResultEnum> ExecuteStandardExportAsync(
        IExportInformationProvider provider,
        ExportParameters parameters,
        IExportImageInfo info,
        ExportMetrics metrics)
    {
        string perfLog = info.GetPerformanceLog();
        if (!string.IsNullOrEmpty(perfLog))
        {
            // Sent without awaiting. Errors are only logged.
            Analytics.SendTechnicalAsync(TechnicalAnalyticsName.HighLighter, perfLog).DontAwaitLogError();
        }

        var tcs = new TaskCompletionSource<bool>();

        // Pauses the run timer so the time spent in path validation is excluded from the total.
        _totalExportStopwatch.Stop();
        // A path that fails validation skips the image without queueing it. The validated outPath
        // replaces the requested path.
        if (!_pathValidator.ValidatePath(parameters.ExportFilePath, out string outPath, _pluginManager.IsPluginMode))
        {
            _totalExportStopwatch.Start();
            return ExportImageResultEnum.Skipped;
        }

        _totalExportStopwatch.Start();
        parameters.ExportFilePath = outPath;

        var exportData = new ExportImageDataModel(
            info, provider, parameters,
            _cts.Token, _pluginManager.IsPluginMode,
            () => tcs.TrySetResult(true));

        exportData.Metrics = metrics;
        _exportImageService.AddImageToExportQueue(exportData);

        // TrySetResult lets the callback and the cancel registration race without throwing.
        // Disposing the registration after the wait stops a later cancel from reaching this
        // finished source.
        using (_cts.Token.Register(() => tcs.TrySetResult(false)))
        {
            await tcs.Task;
        }

        if (exportData.IsSaved) return ExportImageResultEnum.Saved;

        return _cts.IsCancellationRequested ? ExportImageResultEnum.UserCancel : ExportImageResultEnum.SystemFailed;
    }

    /// <summary>
    /// Saves a DNG through the composer itself. It waits for the composer's status event or for
    /// cancellation, and records the save time and progress here because this path does not go
    /// through ExportImageService.
    /// </summary>
    private async Task<ExportImageResultEnum> ExecuteDngExportAsync(
        IExportInformationProvider provider,
        ExportParameters parameters,
        ExportMetrics metrics,
        IImageComposer composer)
    {
        if (composer == null) return ExportImageResultEnum.RenderFailed;

        var dngExportStatusTcs = new TaskCompletionSource<bool>();

        // A true or false status completes the wait.
        void ComposerExportDngStatusHandler(bool status, string performanceLog)
        {
            // The reported status completes the wait, whether it succeeded or failed.
            dngExportStatusTcs.TrySetResult(status);

            if (!string.IsNullOrEmpty(performanceLog))
            {
                Analytics.SendTechnicalAsync(TechnicalAnalyticsName.HighLighter, performanceLog);
            }
        }

        try
        {
            // Subscribed before the export starts so that a status raised during
            // ExportCurrentImageToDNG is not lost.
            composer.ExportStatusRequested += ComposerExportDngStatusHandler;

            // False means the path failed validation, and the image is skipped. A cancel at this
            // point throws instead of returning.
            if (ExportDngImages(provider, parameters))
            {
                var swSave = Stopwatch.StartNew();

                // The status may arrive during or after this call. The TaskCompletionSource keeps
                // it until it is awaited.
                await Task.Run(() => composer.ExportCurrentImageToDNG(parameters.ExportFilePath, parameters.Rating, _cts));

                // The wait ends when the composer reports a status or when cancellation is requested.
                bool dngSaved;
                using (_cts.Token.Register(() => dngExportStatusTcs.TrySetResult(false)))
                {
                    dngSaved = await dngExportStatusTcs.Task;
                }

                // A failed save records no save time and gives no progress.
                if (!dngSaved)
                    return _cts.IsCancellationRequested ? ExportImageResultEnum.UserCancel : ExportImageResultEnum.SystemFailed;

                swSave.Stop();
                long saveTime = swSave.ElapsedMilliseconds;

                _exportedDataModel.AllPhotosSaveTimeTotal += saveTime;
                // This covers the progress and timing that OnImageExported provides for queued
                // exports.
                _reporter?.ReportProgress(1);

                CurrentPhotoExportDataModel dm = _exportedDataModel.ExportedImages.FirstOrDefault(x => x.PhotoGuid == metrics.PhotoGuid);
                if (dm != null)
                {
                    dm.IsPhotoSaved = true;
                    dm.PhotoSaveTime = saveTime;
                }

                CheckAndSendAnalytics();
                return ExportImageResultEnum.Saved;
            }
            return ExportImageResultEnum.Skipped;
        }
        finally
        {
            // unsubscribe
            composer.ExportStatusRequested -= ComposerExportDngStatusHandler;
        }
    }

    #region Helpers

    /// <summary>
    /// Runs on a thread-pool thread. It does a bulk metadata update first, then a short metadata
    /// update per image, and creates one provider per model in selection order. The selection is
    /// enumerated several times.
    /// </summary>
    private List<IExportInformationProvider> PrepareProviders(LuminarContainer container, IEnumerable<IDAMImageModel> selectedModels)
    {
        var providers = new List<IExportInformationProvider>();

        if (selectedModels.Any())
        {
            container.ImageUpdatingManager.UpdateImagesMetadataIfNeeded(selectedModels);
            foreach (IDAMImageModel m in selectedModels)
            {
                container.ImageUpdatingManager.UpdateShortImageMetadataIfNeeded(m);
                var i = new DAMExportInformationProvider(m, _damPathsProvider, container.CatalogPathsProvider);
                providers.Add(i);
            }
        }
        return providers;
    }

    /// <summary>
    /// Prefers the model held by a DAM provider. Otherwise it looks up the multiselection by GUID
    /// and returns null when nothing matches.
    /// </summary>
    private static IDAMImageModel GetImageModel(LuminarContainer container, IExportInformationProvider provider)
    {
        if (provider is DAMExportInformationProvider damProvider && damProvider.ImageModel != null)
        {
            return damProvider.ImageModel;
        }
        return container.Storage.MultiselectedModels.FirstOrDefault(x => x.Guid == provider.OriginalImageGuid);
    }

    /// <summary>
    /// Reuses the editor's current composer if it shows the same image, otherwise creates one. It
    /// subscribes to ExportRequested, starts GenerateDataForExport and waits for the render data.
    /// It returns three nulls when no model exists, and a null info with metrics and composer when
    /// cancelled.
    /// </summary>
    private async Task<(IExportImageInfo?, ExportMetrics, IImageComposer)> GetExportImageInfoAsync(LuminarContainer container, IExportInformationProvider provider, ExportParameters parameters)
    {
        var metrics = new ExportMetrics { PhotoGuid = provider.OriginalImageGuid };
        var tcs = new TaskCompletionSource<IExportImageInfo?>();

        // The export size is computed before the model check, so it is computed even when no model
        // is found.
        IntSize exportSize = GetExportSize(provider, parameters);

        IDAMImageModel model = GetImageModel(container, provider);

        if (model == null)
        {
            return (null, null, null);
        }

        IImageComposer composer;

        var swCreate = Stopwatch.StartNew();

        // A reused composer counts as 0 ms creation time.
        if (_composerStorage.CurrentImageComposer is { } currentImageComposer && currentImageComposer.ImageGuid == model.Guid)
        {
            composer = currentImageComposer;

            metrics.IsCurrentExportingImageComposerExists = true;
            metrics.MiplCreateComposerTime = 0;
        }
        else
        {
            composer = _composerCreator.CreateComposerForGalleryImage(model, container.CatalogPathsProvider, container.CacheManager);

            swCreate.Stop();

            metrics.IsCurrentExportingImageComposerExists = false;
            metrics.MiplCreateComposerTime = swCreate.ElapsedMilliseconds;
        }

        // Processing time runs from here, including applying the watermark, until the handler
        // runs.
        var swProcessing = Stopwatch.StartNew();

        // Event handler
        void Handler(IExportImageInfo info)
        {
            // The handler unsubscribes itself so a later ExportRequested from this composer does
            // not reach it. The finally block covers the cancel and exception paths.
            composer.ExportRequested -= Handler;

            swProcessing.Stop();
            metrics.MiplProcessingTime = swProcessing.ElapsedMilliseconds;
            tcs.TrySetResult(info);
        }

        try
        {
            _watermarkService.Apply(composer, parameters.Signature);

            // Subscribed before generation starts so that an event raised inside
            // GenerateDataForExport is still caught.
            composer.ExportRequested += Handler;
            composer.GenerateDataForExport(exportSize, parameters.GetIsTransparencyForRenderExport(),
                                           !_isChineseVersion, _cts, parameters.SharpenType);

            // A cancel moves the task to the canceled state. The await then throws
            // OperationCanceledException, which is caught below.
            using (_cts.Token.Register(() => tcs.TrySetCanceled()))
            {
                var info = await tcs.Task;
                return (info, metrics, composer);
            }
        }
        catch (OperationCanceledException)
        {
            return (null, metrics, composer);
        }
        finally
        {
            composer.ExportRequested -= Handler;
        }
    }

    /// <summary>
    /// Computes the pixel size to render. Without a known original size it uses the width and
    /// height from the parameters directly. Otherwise ResizeParametersViewModel starts from the
    /// original dimensions and receives the requested edge.
    /// </summary>
    private static IntSize GetExportSize(IExportInformationProvider provider, ExportParameters parameters)
    {
        var w = provider.OriginalImageWidth;
        var h = provider.OriginalImageHeight;
        if (w <= 0 || h <= 0) return new IntSize(parameters.Width, parameters.Height);

        var resizeViewModel = new ResizeParametersViewModel(w, h, false);
        resizeViewModel.SetResize(parameters.ResizeType);

        switch (parameters.ResizeType)
        {
            case ResizeTypes.EdgeLength:
            case ResizeTypes.LongSide:
                // A non-positive ResizeEdge keeps the view model's default edge.
                if (parameters.ResizeEdge > 0) resizeViewModel.EdgeSize = parameters.ResizeEdge;
                break;
            case ResizeTypes.ExactDimensions:
                // The larger requested dimension goes to the image's longer side. For example, a
                // 6000x4000 original with a request of 1920x1080 sets Width to 1920, and the view
                // model decides the other side.
                int edge = Math.Max(parameters.Width, parameters.Height);
                if (edge > 0)
                {
                    if (w >= h) resizeViewModel.Width = edge;
                    else resizeViewModel.Height = edge;
                }
                break;
        }
        return new IntSize(resizeViewModel.Width, resizeViewModel.Height);
    }
    #endregion

    /// <summary>
    /// Returns null unless the dialog result is true.
    /// </summary>
    private string ShowFolderDialog()
    {
        var d = new OpenFolderDialog();
        d.Title = "Select Export Folder".Translate();
        if (d.ShowDialog() != true) return null;
        return d.FolderName;
    }

    private string ShowSaveFileDialog(IExportInformationProvider provider, ExportParameters parameters)
    {
        var ext = GetFileExtension(parameters.FileFormat);
        var fileName = Path.ChangeExtension(provider.ExportFileName, ext);

        // For Jpeg the filter is "*.jpg;*.jpeg", which gives "JPG files (*.jpg;
        // *.jpeg)|*.jpg;*.jpeg". For Png it gives "PNG files (*.png)|*.png".
        var filter = parameters.FileFormat == FileFormats.Jpeg ? "*." + ext + ";*.jpeg" : "*." + ext;
        var dialogFilter = $"{ext.ToUpper()} files ({filter.Replace(";", "; ")})|{filter}";

        IDialog d = _dialogCreator.CreateSaveFileDialog(dialogFilter, fileName, string.Empty, false);
        return d.ShowDialog() != true ? null : d.FileName;
    }

    /// <summary>
    /// Jpeg maps to "jpg". Every other format uses its enum name in lower case, for example Dng
    /// gives "dng".
    /// </summary>
    private static string GetFileExtension(FileFormats format) => format == FileFormats.Jpeg ? "jpg" : format.ToString().ToLower();

    #region Reporters & Events

    private ExportProgressReporter CreateProgressReporter(CancellationTokenSource cts, int count)
    {
        // The progress dialog shares the run's token source, so cancelling it signals every
        // pending wait.
        var p = new BlockingProgressInfo("Exporting...".Translate(), false, cts);
        p.SetTotalItems(count);
        _eventAggregator.GetEvent<ShowProgress>().Publish(p);

        var r = new ExportProgressReporter(p);
        r.SetTotalCount(count);
        return r;
    }

    /// <summary>
    /// Hides the progress UI before announcing the result.
    /// </summary>
    private void Finish(ExportResultEnum res, int count, string path, string[] fileNames = null)
    {
        _eventAggregator.GetEvent<HideProgress>().Publish();
        _eventAggregator.GetEvent<ExportFinished>().Publish(new ExportResult(res, true, count, path, fileNames, false, true));
    }

    #endregion
    #region Analytics

    /// <summary>
    /// Returns null for null metrics, and that null is then added to the list.
    /// </summary>
    private static CurrentPhotoExportDataModel? GetCurrentImageTechnAnalytics(ExportMetrics metrics)
    {
        if (metrics == null) return null;
        return new CurrentPhotoExportDataModel(metrics.PhotoGuid, metrics.IsCurrentExportingImageComposerExists,
                                               metrics.MiplProcessingTime, metrics.MiplCreateComposerTime);
    }

    private static int GetDurationSec(Stopwatch stopwatch)
    {
        // Rounds to the nearest whole second, for example 3.6 s gives 4.
        return (int)Math.Round(stopwatch.Elapsed.TotalSeconds);
    }

    #endregion


    private void NavigateToPrevious()
    {
        // Navigation is started without being awaited.
        _navigationManager.NavigateToPreviousModuleAsync().DontAwait();
    }

    /// <summary>
    /// Raised by ExportImageService after a queued image is saved. The GUID matches the PhotoGuid
    /// of the image's entry.
    /// </summary>
    private void OnImageExported(string guid, long saveTime)
    {
        _reporter?.ReportProgress(1);

        if (_exportedDataModel != null)
        {
            _exportedDataModel.AllPhotosSaveTimeTotal += saveTime;
            CurrentPhotoExportDataModel dm =
                _exportedDataModel.ExportedImages.FirstOrDefault(x => x.PhotoGuid == guid);

            if (dm != null)
            {
                dm.IsPhotoSaved = true;
                dm.PhotoSaveTime = saveTime;
            }

            CheckAndSendAnalytics();
        }
    }

    private void CheckAndSendAnalytics()
    {
        // Sends only when every photo of the run has an entry and all are saved. For example, if 1
        // of 3 images fails to render, this is never sent.
        if (_exportedDataModel.ExportedImages.Count == _exportedDataModel.PhotosCount &&
            _exportedDataModel.ExportedImages.All(x => x.IsPhotoSaved))
        {
            _totalExportStopwatch.Stop();
            _exportedDataModel.TotalExportTime = _totalExportStopwatch.ElapsedMilliseconds;
            Analytics.SendTechnicalAsync(TechnicalAnalyticsName.Export, _exportedDataModel);
        }
    }

    public void SaveExportParameters(ExportParameters parameters)
    {
        // Parameters are persisted only outside plugin mode.
        if (!_pluginManager.IsPluginMode)
        {
            CommonSettings.Instance.SaveExportParameters(parameters);
            CommonSettings.Instance.ExportType = ExportType.SaveImagesToDisk;
        }
    }

    /// <summary>
    /// Repeats the check against the current composer. It yields, shuts the composer down, waits 50
    /// ms, then cleans and disposes it.
    /// </summary>
    private async Task CleanComposer(IImageComposer composer)
    {
        if (composer != _composerStorage.CurrentImageComposer)
        {
            await Task.Yield();
            composer.ShutDown();

            await Task.Delay(50);

            composer.CleanComposer();
            composer.Dispose();
        }
    }
    /// <summary>
    /// Validates the target path with the format's enum name as the extension. Only if not
    /// cancelled and the path is valid, it stores the validated path, flip/rotate and rating on the
    /// shared parameters. It returns the validation result.
    /// </summary>
    private bool ExportDngImages(IExportInformationProvider infoProvider, ExportParameters parameters)
    {
        if (infoProvider == null || parameters == null)
        {
            return false;
        }
        // The enum name is used as it is, not in lower case.
        var dngExtension = parameters.FileFormat.ToString();
        var exportFilePath = Path.ChangeExtension(parameters.ExportFilePath, dngExtension);

        _totalExportStopwatch.Stop();
        bool pathValidationResult = _pathValidator.ValidatePath(exportFilePath, out string outPath, _pluginManager.IsPluginMode);

        _totalExportStopwatch.Start();

        if (!_cts.IsCancellationRequested && pathValidationResult)
        {
            try
            {
                parameters.ExportFilePath = outPath;
                parameters.FlipRotateInfo = infoProvider.FlipRotateInfo;
                parameters.Rating = infoProvider.Rating;
            }
            catch (OperationCanceledException)
            {
                Analytics.Send(AnalyticsEventsEnum.ImageExportFinished, (int)ExportResultEnum.UserCancel);
                return false;
            }
        }
        // A cancel throws here. The exception passes up to the catch in ExportSelectedImagesAsync,
        // which reports the run as cancelled.
        _cts.Token.ThrowIfCancellationRequested();
        return pathValidationResult;
    }
}
