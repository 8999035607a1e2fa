/*
 * Runs one resource download for a tutorial and reports to a progress window: the percentage
 * through Progress and ProgressText, and the outcome through Completed, Cancelled or Failed.
 * StartDownload starts the task at most once. CancelDownload and Dispose share one
 * CancellationTokenSource, which Dispose releases only after a running download has finished with
 * it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.MVVM;
using Common.Localizer.Helpers;
using Common.Infrastructure.Logics.Loggers;
using Luminar.GuidedTutorial.Models;
using Luminar.GuidedTutorial.Services;
using Prism.Commands;

namespace Luminar.GuidedTutorial.ViewModels;

public class GuidedTutorialDownloadProgressViewModel : ObservableItem, IDisposable
{
    private readonly IGuidedTutorialResourceDownloader _downloader;
    private readonly GuidedTutorialModel _model;
    private readonly CancellationTokenSource _cts = new();
    private Task? _downloadTask;

    private double _progress;
    private bool _isDownloadStarted;
    private bool _isDisposed;

    public event Action? Completed;
    public event Action<bool /*isNoInternetConnection*/>? Failed;
    public event Action? Cancelled;

    public double Progress
    {
        get => _progress;
        private set
        {
            if (SetProperty(ref _progress, value))
                RaisePropertyChanged(nameof(ProgressText));
        }
    }

    /// <summary>
    /// The percentage is truncated, so 42.9 is shown as 42%.
    /// </summary>
    public string ProgressText => $"{"Downloading...".Translate()} {(int)_progress}%";

    public DelegateCommand CancelCommand { get; }

    public GuidedTutorialDownloadProgressViewModel(
        IGuidedTutorialResourceDownloader downloader,
        GuidedTutorialModel model)
    {
        _downloader = downloader;
        _model = model;

        CancelCommand = new DelegateCommand(CancelDownload);
    }

    public void StartDownload()
    {
        // A second call is ignored, so the download runs once per instance.
        if (_isDownloadStarted)
            return;

        _isDownloadStarted = true;
        _downloadTask = DownloadAsync();
    }

    public void CancelDownload()
    {
        if (_isDisposed)
            return;

        // After Dispose the token source may already be released, so cancelling is skipped;
        // Dispose itself cancels a download that is still running.
        _cts.Cancel();
    }

    public void Dispose()
    {
        if (_isDisposed)
            return;

        _isDisposed = true;

        if (_downloadTask is { IsCompleted: false })
        {
            //Cancelling first so the download task exits quickly, then disposing
            //the CancellationTokenSource once the task has finished with its token.
            _cts.Cancel();

            _ = _downloadTask.ContinueWith(
                _ => _cts.Dispose(),
                TaskScheduler.Default);
        }
        else
        {
            _cts.Dispose();
        }
    }

    private async Task DownloadAsync()
    {
        try
        {
            // Progress<double> posts its callbacks to the synchronization context that is current
            // when it is created, here the caller of StartDownload, so updates to Progress arrive
            // on that context when there is one.
            var progress = new Progress<double>(p => Progress = p);
            await _downloader.DownloadResourcesAsync(_model, progress, _cts.Token);

            Completed?.Invoke();
        }
        catch (OperationCanceledException)
        {
            Cancelled?.Invoke();
        }
        catch (GuidedTutorialDownloadException ex)
        {
            Log.Error(ex);

            // A download exception carries whether there was no internet connection; any other
            // failure is reported as false.
            Failed?.Invoke(ex.IsNoInternetConnection);
        }
        catch (Exception ex)
        {
            Log.Error(ex);

            Failed?.Invoke(false);
        }
    }
}
