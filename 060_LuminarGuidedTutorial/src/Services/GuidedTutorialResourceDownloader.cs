/*
 * Downloads a tutorial's full-size photo from a CDN into the path that the model's resources name
 * inside the tutorial folder. The body is streamed into a ".download" temp file, with percent
 * progress reported when the length is known. The temp file is moved over the destination only
 * after the whole body has been written. A connection loss reported by the connection monitor
 * cancels the transfer through a linked token. On every failure the temp file is deleted; caller
 * cancellation and existing GuidedTutorialDownloadExceptions are rethrown unchanged, and any other
 * failure becomes a GuidedTutorialDownloadException flagged with whether the internet is
 * unavailable. AreResourcesDownloaded and GetResourcePath use the same path derivation.
 */
using Luminar.GuidedTutorial.Models;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Interfaces;
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Luminar.GuidedTutorial.Services;

/// <inheritdoc cref="IGuidedTutorialResourceDownloader"/>
public class GuidedTutorialResourceDownloader : IGuidedTutorialResourceDownloader
{
    /// <summary>
    /// Size of each read chunk: 81920 bytes, which is 80 KB.
    /// </summary>
    private const int BufferSize = 81920;
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly IInternetConnectionMonitor _connectionMonitor;
    private readonly IOnlineUrls _onlineUrls;

    public GuidedTutorialResourceDownloader(IHttpClientFactory httpClientFactory, IInternetConnectionMonitor connectionMonitor, IOnlineUrls onlineUrls)
    {
        _httpClientFactory = httpClientFactory;
        _connectionMonitor = connectionMonitor;
        _onlineUrls = onlineUrls;
    }

    /// <inheritdoc />
    public bool AreResourcesDownloaded(GuidedTutorialModel model)
    {
        var destinationPath = GetDestinationPath(model);
        // Only checks that the file exists, not its size or content. A null path, caused by a
        // missing directory or photo entry, counts as not downloaded.
        return !string.IsNullOrEmpty(destinationPath) && File.Exists(destinationPath);
    }

    /// <inheritdoc />
    public string GetResourcePath(GuidedTutorialModel model)
    {
        return GetDestinationPath(model);
    }

    /// <inheritdoc />
    public async Task DownloadResourcesAsync(GuidedTutorialModel model, IProgress<double> progress, CancellationToken cancellationToken)
    {
        var destinationPath = GetDestinationPath(model);
        // Example: a destination of "...\photo.jpg" gives a temp path of "...\photo.jpg.download".
        var tempPath = destinationPath + ".download";
        // The linked source fires when the caller's token is cancelled or when the connection
        // drops. The catch filters below tell the two apart by checking the caller's token.
        using var downloadCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

        void OnConnectionStatusChanged(bool isConnected)
        {
            if (!isConnected)
            {
                downloadCancellationTokenSource.Cancel();
            }
        }

        try
        {
            // Subscribed inside the try so that finally always unsubscribes, including when the
            // connectivity check below throws.
            _connectionMonitor.ConnectionStatusChanged += OnConnectionStatusChanged;

            if (await IsNoInternetConnectionAsync().FreeContext())
            {
                // The true argument marks this failure as caused by having no internet connection.
                throw new GuidedTutorialDownloadException(true);
            }

            var downloadCancellationToken = downloadCancellationTokenSource.Token;
            // Creates any subfolders named in the photo's relative path before the temp file is
            // opened.
            Directory.CreateDirectory(Path.GetDirectoryName(destinationPath));

            // The URL is the CDN base with the asset id appended directly, with no separator
            // inserted.
            var fullSizePhotoUrl = _onlineUrls.GuidedTutorialResourcesCdnUrl + model.PhotoAssetId;

            // ResponseHeadersRead returns as soon as the headers arrive, so the body is streamed
            // in chunks rather than buffered in memory.
            using (var response = await _httpClientFactory.CreateClient()
                       .GetAsync(fullSizePhotoUrl, HttpCompletionOption.ResponseHeadersRead, downloadCancellationToken)
                       .FreeContext())
            {
                response.EnsureSuccessStatusCode();

                // -1 marks an unknown length, and in that case progress is never reported.
                var totalBytes = response.Content.Headers.ContentLength ?? -1L;

                await using (var contentStream = await response.Content.ReadAsStreamAsync(downloadCancellationToken).FreeContext())
                {
                    await using (var fileStream = new FileStream(tempPath, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        var buffer = new byte[BufferSize];
                        long totalRead = 0;
                        int read;

                        while ((read = await contentStream.ReadAsync(buffer.AsMemory(0, BufferSize), downloadCancellationToken).FreeContext()) > 0)
                        {
                            await fileStream.WriteAsync(buffer.AsMemory(0, read), downloadCancellationToken).FreeContext();
                            totalRead += read;

                            if (totalBytes > 0)
                            {
                                // Reports a percentage from 0 to 100. Example: 40960 of 163840
                                // bytes read reports 25.
                                progress.Report(totalRead * 100d / totalBytes);
                            }
                        }
                    }

                    // The move runs after the file stream is disposed, so the file is closed
                    // first. Overwrite replaces any earlier copy.
                    File.Move(tempPath, destinationPath, true);
                }
            }
        }
        catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
        {
            // Cancellation requested by the caller is rethrown unchanged, after cleanup, so
            // callers see an ordinary cancellation.
            DeleteTempFile(tempPath);
            throw;
        }
        catch (OperationCanceledException exception)
        {
            // Cancellation that did not come from the caller, such as the connection monitor
            // reporting a disconnect, is wrapped with a freshly checked connectivity flag.
            DeleteTempFile(tempPath);
            throw new GuidedTutorialDownloadException(await IsNoInternetConnectionAsync().FreeContext(), exception);
        }
        catch (GuidedTutorialDownloadException)
        {
            // Already the download exception (for example, the no-internet case thrown above), so
            // it is rethrown without wrapping.
            DeleteTempFile(tempPath);
            throw;
        }
        catch (Exception exception)
        {
            DeleteTempFile(tempPath);
            // Other errors, such as a non-success status from EnsureSuccessStatusCode or a file
            // I/O error, are wrapped, with connectivity checked again to set the flag.
            throw new GuidedTutorialDownloadException(await IsNoInternetConnectionAsync().FreeContext(), exception);
        }
        finally
        {
            _connectionMonitor.ConnectionStatusChanged -= OnConnectionStatusChanged;
        }
    }

    private async Task<bool> IsNoInternetConnectionAsync()
    {
        // Asks the monitor to refresh its status and returns true when no connection is available.
        return !await _connectionMonitor.UpdateIsInternetConnectionAvailableAsync().FreeContext();
    }

    private static void DeleteTempFile(string tempPath)
    {
        if (File.Exists(tempPath))
        {
            File.Delete(tempPath);
        }
    }

    private static string GetDestinationPath(GuidedTutorialModel model)
    {
        // A null model, a blank directory, or a missing FullSizePhoto entry gives a null path.
        if (string.IsNullOrWhiteSpace(model?.DirectoryPath) ||
            string.IsNullOrWhiteSpace(model.Resources?.FullSizePhoto))
        {
            return null;
        }

        // Both slash kinds are normalized, so an entry such as "images/photo.jpg" maps onto the
        // local separator.
        var relativePath = model.Resources.FullSizePhoto
            .Replace('/', Path.DirectorySeparatorChar)
            .Replace('\\', Path.DirectorySeparatorChar);

        // GetFullPath turns the combined path into an absolute path and resolves any "." or ".."
        // segments.
        return Path.GetFullPath(Path.Combine(model.DirectoryPath, relativePath));
    }
}
