/*
 * Runs a periodic background sync loop for derived classes, which is started and stopped by
 * callers and by device power events. StartSyncing creates a fresh cancellation source and runs
 * LoopAsync on the thread pool. Each pass calls ProcessSyncCycleAsync, which skips the pass when
 * offline or already syncing, then calls the derived SyncAsync and logs any failure instead of
 * ending the loop. The loop then waits for the current interval. A sleep notification calls
 * StopSyncing, which cancels that wait, and a wake notification calls StartSyncing.
 */
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics.Loggers;
using Common.Native.Helpers;
using Luminar.DAM.Core.DataModels;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Luminar.DAM.Core.Services;

public abstract class SyncServiceBase : IDisposable
{
    /// <summary>
    /// Guards against overlapping cycles: it is Syncing between TryEnterSync and ExitSync, Idle
    /// otherwise, and Cancelled after StopSyncing.
    /// </summary>
    private SyncServiceState _currentSyncState;

    private CancellationTokenSource? _cancellationTokenSource;
    private Task? _loopTask;
    private readonly object _syncLock = new();
    private bool _disposed;
    private TimeSpan _currentUpdateInterval;

    protected readonly IInternetConnectionMonitor _connectionMonitor;
    private readonly DevicePowerNotificationListener _devicePowerNotificationListener;

    protected abstract TimeSpan DefaultUpdateInterval { get; }
    protected abstract string ServiceName { get; }
    protected abstract Task SyncAsync(CancellationToken cancellationToken);

    /// <summary>
    /// Turns false as soon as StopSyncing cancels the source, even if the loop is still finishing
    /// its current cycle, so StartSyncing may then start a new loop.
    /// </summary>
    public bool IsServiceStarted => _loopTask != null && !_loopTask.IsCompleted && _cancellationTokenSource is { IsCancellationRequested: false };

    protected SyncServiceBase(IInternetConnectionMonitor connectionMonitor, DevicePowerNotificationListener devicePowerNotificationListener)
    {
        _connectionMonitor = connectionMonitor;
        _devicePowerNotificationListener = devicePowerNotificationListener;
        _currentUpdateInterval = DefaultUpdateInterval;
        _devicePowerNotificationListener.SystemStatusChanged += OnSystemStatusChanged;
    }

    public virtual void StartSyncing()
    {
        lock (_syncLock)
        {
            // Do not accidentally clean up cancellationtokenSource and restart the same sync cycle twice
            if (IsServiceStarted)
            {
                Log.CloudInfo($"{ServiceName} is already running, skipping StartSyncing.");
                return;
            }

            Log.CloudInfo($"Starting {ServiceName}...");

            // A previous loop has finished or been cancelled by this point; its source is cancelled
            // and disposed so only the new loop's token stays live.
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();
            _cancellationTokenSource = new CancellationTokenSource();

            // StartSyncing returns without waiting for the loop, which runs on the thread pool.
            _loopTask = Task.Run(() => LoopAsync(_cancellationTokenSource.Token));
        }
    }

    public virtual void StopSyncing()
    {
        lock (_syncLock)
        {
            Log.CloudInfo($"Stopping {ServiceName}...");

            _cancellationTokenSource?.Cancel();
            // If a cycle is still running, its ExitSync later overwrites this with Idle.
            _currentSyncState = SyncServiceState.Cancelled;
        }
    }

    private async Task LoopAsync(CancellationToken token)
    {
        while (!token.IsCancellationRequested)
        {
            try
            {
                await ProcessSyncCycleAsync(token);
                // The interval is read on every pass, so SetUpdateInterval takes effect at the
                // next wait. A cancel during the wait throws TaskCanceledException, which breaks
                // the loop.
                await Task.Delay(_currentUpdateInterval, token);
            }
            catch (TaskCanceledException)
            {
                break;
            }
        }
    }

    private void OnSystemStatusChanged(bool isAwake)
    {
        if (isAwake)
        {
            // A wake while the loop still runs uncancelled hits the early return in StartSyncing, so
            // no second loop starts.
            StartSyncing();
        }
        else
        {
            StopSyncing();
        }
    }

    internal async Task ProcessSyncCycleAsync(CancellationToken cancellationToken)
    {
        if (!_connectionMonitor.IsConnected)
        {
            Log.CloudInfo("No internet connection, skipping sync cycle.");
            return;
        }

        // For example, if a cycle is still in SyncAsync, the state is Syncing, this returns false,
        // and the new cycle is skipped rather than run alongside it.
        if (!TryEnterSync())
        {
            Log.CloudInfo($"{ServiceName} sync already in progress, skipping sync cycle.");
            return;
        }

        try
        {
            await SyncAsync(cancellationToken);
        }
        catch (OperationCanceledException)
        {
            Log.CloudInfo($"{ServiceName} sync operation was cancelled.");
        }
        catch (Exception ex)
        {
            Log.Error($"Error during {ServiceName} sync operation: {ex.Message}", ex);
        }
        finally
        {
            // Running this in finally resets the state to Idle even after a failed sync, so later
            // cycles can still enter.
            ExitSync();
        }
    }

    internal bool TryEnterSync()
    {
        if (_currentSyncState == SyncServiceState.Syncing) return false;
        _currentSyncState = SyncServiceState.Syncing;
        return true;
    }

    internal void ExitSync()
    {
        _currentSyncState = SyncServiceState.Idle;
    }

    protected void SetUpdateInterval(TimeSpan interval)
    {
        _currentUpdateInterval = interval;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!_disposed && disposing)
        {
            // Unsubscribing before stopping prevents a wake event from restarting the loop on a
            // disposed service.
            _devicePowerNotificationListener.SystemStatusChanged -= OnSystemStatusChanged;
            StopSyncing();

            _cancellationTokenSource?.Dispose();
            _disposed = true;
        }
    }
}
