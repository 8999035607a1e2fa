/*
 * Exports images one at a time in the background. Callers push ExportImageDataModel items into an
 * unbounded channel, and a loop started by the constructor reads them in order and runs each
 * through a single shared ImageExporter. For each item it notifies the optional export callback
 * before and after the export, hands the output to the plugin manager in plugin mode, and raises
 * ImageExported with the elapsed milliseconds. Cancellation of an item's own token raises
 * ExportCancelled instead. Exporter status changes are forwarded through SaveImageStatusChanged.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

using Common.Core.Interfaces;
using Common.Core.Models.Export;

using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.Logics.Loggers;

using Luminar.UI.DataModels;

namespace Luminar.UI.Managers;

public class ExportImageService
{
    public event Action<string, long> ImageExported;
    public event Action ExportCancelled;

    private readonly Channel<ExportImageDataModel> _exportChannel =
        Channel.CreateUnbounded<ExportImageDataModel>();

    private readonly ImageExporter _imageExporter;
    private readonly IPluginManager _pluginManager;
    private readonly CancellationTokenSource _cts = new();
    private IExportCallback _exportCallback;
    public event Action<bool> SaveImageStatusChanged;

    public ExportImageService(
        IApplicationInfo applicationInfo,
        IImageWriterWrapper imageWriter,
        IPluginManager pluginManager)
    {
        _imageExporter = new ImageExporter(applicationInfo, imageWriter);
        _pluginManager = pluginManager;
        _imageExporter.SaveImageStatusChanged += OnSaveImageStatusChanged;

        // The reader loop starts here, before SetExportCallback can be called, so items it reaches
        // while _exportCallback is still null are exported without the start and finish callbacks.
        Task.Run(() => ProcessQueueAsync(_cts.Token));
    }

    public void SetExportCallback(IExportCallback exportCallback)
    {
        _exportCallback = exportCallback;
    }

    public void AddImageToExportQueue(ExportImageDataModel exportImageData)
    {
        // The channel is unbounded and is not completed anywhere in this class, so the write never
        // blocks, and items are exported in the order they are written.
        _exportChannel.Writer.TryWrite(exportImageData);
    }

    private async Task ProcessQueueAsync(CancellationToken token)
    {
        await foreach (var item in _exportChannel.Reader.ReadAllAsync(token))
        {
            try
            {
                item.Token.ThrowIfCancellationRequested();

                if (!item.Token.IsCancellationRequested)
                {
                    var stopwatch = Stopwatch.StartNew();
                    string exportFilePath = null;

                    _exportCallback?.OnExportStarted(item.Parameters.ExportFilePath);
                    using (item.InfoProvider)
                    {
                        _imageExporter.Export(item.ExportImageInfo, item.Parameters, item.Token, null);
                        // Success is judged only by an empty ExportError on the shared exporter
                        // after Export returns; if Export throws, IsSaved keeps its previous
                        // value.
                        item.IsSaved = string.IsNullOrEmpty(_imageExporter.ExportError);
                        exportFilePath = item.Parameters.ExportFilePath;


                        if (item.IsPluginMode)
                        {
                            _pluginManager.ImportImage(item.Parameters.ExportFilePath);
                        }

                    }
                    _exportCallback?.OnExportFinished(exportFilePath);
                    stopwatch.Stop();
                    // The measured time covers the start callback, the export, the plugin import
                    // and the finish callback.
                    var exportTime = stopwatch.ElapsedMilliseconds;

                    Log.Info($"Finish export image {item.InfoProvider.ExportFileName}");
                    ImageExported?.Invoke(item.InfoProvider.OriginalImageGuid, exportTime);
                    item.Token.ThrowIfCancellationRequested();
                }
            }
            catch (OperationCanceledException)
            {
                Log.Info("Export canceled");
                ExportCancelled?.Invoke();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            finally
            {
                // The finally block runs for every dequeued item, whether it was exported,
                // cancelled or failed, so the exported image is disposed and RaiseExportFinished
                // fires once per item.
                item.ExportImageInfo.GetExportedImage()?.Dispose();
                item.RaiseExportFinished();
            }
        }
    }

    private void OnSaveImageStatusChanged(bool isInProgress)
    {
        SaveImageStatusChanged?.Invoke(isInProgress);
    }
}
