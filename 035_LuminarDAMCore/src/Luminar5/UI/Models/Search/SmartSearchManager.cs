/*
 * Queues catalog images for smart search indexing and runs two background workers that index them
 * and write the indexed version to the database in batches. Images are held in a Guid-keyed map
 * and a FIFO key queue: AddImage and AddImages fill both, and OnNewImageAdded starts workers and
 * raises IndexationStart. Workers wait on a shared pause gate, take keys, index each image, report
 * progress and flush full batches. A flag makes IndexationFinish fire once, when the queue and map
 * are empty and no worker is busy. Models load on a background task, and workers poll once a
 * second until the wrapper reports initialised.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Enums.Organize;
using Common.Core.Models.CacheReport;
using Common.Core.Services;
using Common.Files.FileWrapper;
using Common.Infrastructure;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Events;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.FileSystem;
using Common.Infrastructure.Helpers;
using Common.Infrastructure.Logging;
using Common.Web.Interfaces;
using DBCoreWinWrapper;
using Luminar.DAM.Core.Helpers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Search;
using Luminar.DAM.Core.Settings;
using MiplWrapper;
using Prism.Events;
using Luminar.DAM.Infrastructure.Interfaces;

namespace Luminar5.UI.Models.Search;

public class SmartSearchManager : ISmartSearchManager, IDisposable
{
    /// <summary>
    /// Indexed images are written in groups of this many; a partial group is written when the queue
    /// runs dry.
    /// </summary>
    private const int BatchSize = 50;
    private const int TaskCount = 2;

    private readonly IDAMSettings _settings;
    private readonly IExtensionsManager _extensionsManager;
    private readonly IDAMCatalogPathsProvider _pathsProvider;
    private readonly IDBManager _dBManager;
    private readonly AsyncPauseGateHelper _pauseGate = new();

    private CancellationTokenSource? _cts;
    private Task[]? _workers;
    private SmartSearchWrapper _smartSearch;
    private volatile bool _disposed;
    /// <summary>
    /// Denominator for progress, counting keys added since the last finish; the finish resets it to
    /// 0.
    /// </summary>
    private int _newImagesCount;
    /// <summary>
    /// 1 once the finish was raised, else 0; compare-exchange lets exactly one caller set it and
    /// one caller clear it.
    /// </summary>
    private int _indexationFinishedFlag;
    /// <summary>
    /// Workers currently holding taken images; completion needs this at zero.
    /// </summary>
    private int _activeProcessors;

    /// <summary>
    /// The map drops duplicate Guids, while the queue keeps their order; a key is dequeued first,
    /// then removed from the map.
    /// </summary>
    private ConcurrentDictionary<string, IDAMImageModel> _indexationMap = new();
    private ConcurrentQueue<string> _indexationKeys = new();
    private TimeSpan _idleNotInitTimeout = TimeSpan.FromSeconds(1);

    public ThreadPriority ThreadPriority { get; private set; } = ThreadPriority.Lowest;

    public bool IsAlive
    {
        get
        {
            if (_workers != null)
            {
                // Only the latest worker array is checked; workers from a replaced array are not
                // counted.
                return _workers.Any(t => !t.IsCompleted);
            }

            return false;
        }
    }

    public bool IsInit => _smartSearch.IsInit;

    public bool IsIndexing { get; private set; }

    /// <summary>
    /// Counts keys still waiting, not images already indexed.
    /// </summary>
    public int ImagesCount => _indexationKeys.Count;

    public int SmartSearchVersion => _smartSearch.SmartSearchVersion;

    public event Action? ModelsInitialized;

    public event Action? ImageIndexed;

    public event Action? IndexationStart;

    public event Action<double>? IndexationProgress;

    public event Action? IndexationFinish;

    public SmartSearchManager(IDAMSettings settings, IEventAggregator eventAggregator, IExtensionsManager extensionsManager, IDAMCatalogPathsProvider pathsProvider, IDBManager dBManager)
    {
        _settings = settings;
        _extensionsManager = extensionsManager!;
        _pathsProvider = pathsProvider;
        _dBManager = dBManager;
        _smartSearch = new(settings);

        eventAggregator.GetEvent<ApplicationStartedEvent>().Subscribe(OnIndexationStart);
        eventAggregator.GetEvent<SmartSearchOptionChangedEvent>().Subscribe(OnSmartSearchEnabledChanged);
    }

    /// <summary>
    /// The pause applies only while IsIndexing is true; the resume always releases it, also when the
    /// run finished meanwhile. The action runs either way, and indexing resumes even when it throws.
    /// </summary>
    public void ExecuteWithPausedIndexation(Action action)
    {
        PauseIndexation();

        try
        {
            action?.Invoke();
        }
        finally
        {
            ContinueIndexation();
        }
    }

    private void PauseIndexation()
    {
        if (IsIndexing)
        {
            _pauseGate.Pause();
        }
    }

    private void ContinueIndexation()
    {
        _pauseGate.Resume();
    }

    public async Task StopAndWaitIndexationAsync()
    {
        StopIndexation();
        await WaitSmartSearchIndexationAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Stops Smart Search indexation process.
    /// </summary>
    public void StopIndexation()
    {
        // Replacing the collections drops every pending image before the workers are cancelled.
        _indexationKeys = new ConcurrentQueue<string>();
        _indexationMap = new ConcurrentDictionary<string, IDAMImageModel>();
        _smartSearch.ResetInitialization();
        StopAndTerminate();
    }

    /// <summary>
    /// Await until smartsearch service will finish image indexation
    /// </summary>
    public async Task WaitSmartSearchIndexationAsync()
    {
        if (IsIndexing)
        {
            var tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            void Handle() => tcs.TrySetResult(true);
            try
            {
                IndexationFinish += Handle;
                // Re-checking after subscribing covers a finish raised between the first check and
                // the subscription, which would otherwise leave the await hanging.
                if (!IsIndexing)
                {
                    return;
                }

                await tcs.Task;
            }
            finally
            {
                IndexationFinish -= Handle;
            }
        }
    }

    private void OnIndexationStart()
    {
        _pauseGate.ForceResume();
    }

    private void OnSmartSearchEnabledChanged(bool isEnable)
    {
        if (isEnable)
        {
            StartSmartSearchInit();
        }
        else
        {
            // Unlike StopIndexation, disabling leaves the wrapper's initialisation in place.
            _indexationKeys = new ConcurrentQueue<string>();
            _indexationMap = new ConcurrentDictionary<string, IDAMImageModel>();
            StopAndTerminate();
        }
    }

    public void StartSmartSearchInit()
    {
        InitModels();
    }

    private void InitModels()
    {
        if(_extensionsManager!.IsSmartSearchAvailable &&
            _settings.SmartSearchEnabled)
        {
            // Model loading runs off the caller's thread and is not awaited; afterwards
            // AddIndexedImages hands keys queued before the load to the workers.
            Task.Run(() =>
            {
                _smartSearch.InitModels(_pathsProvider);
                RaiseModelsInitialized();
                AddIndexedImages();
            })
            .DontAwaitLogError();
        }
    }

    public void AddImage(IDAMImageModel image)
    {
        // Null images and already-queued Guids are ignored.
        if (image != null && _indexationMap.TryAdd(image.Guid, image))
        {
            _indexationKeys.Enqueue(image.Guid);

            // Keys are queued even when smart search is unavailable or disabled; they wait for
            // AddIndexedImages after the models load.
            if (_extensionsManager.IsSmartSearchAvailable && _settings.SmartSearchEnabled)
            {
                _smartSearch.StartIndexationPerformanceLog();

                _newImagesCount++;
                OnNewImageAdded();
            }
        }
    }

    public void AddImages(IEnumerable<IDAMImageModel> images)
    {
        if (images != null &&
            images.Any())
        {
            // Unlike AddImage, every new key is counted toward progress here, even when smart
            // search is off.
            images.ForEachNullSafe(AddImageToIndex);

            if (_extensionsManager!.IsSmartSearchAvailable &&
            _settings.SmartSearchEnabled)
            {
                _smartSearch.StartIndexationPerformanceLog();
                OnNewImageAdded();
            }
        }
    }

    private void AddImageToIndex(IDAMImageModel image)
    {
        if (_indexationMap.TryAdd(image.Guid, image))
        {
            _indexationKeys.Enqueue(image.Guid);
            _newImagesCount++;
        }
    }

    private void AddIndexedImages()
    {
        if (_smartSearch.IsInit &&
            _extensionsManager!.IsSmartSearchAvailable &&
            _settings.SmartSearchEnabled &&
            _indexationKeys.Any())
        {
            _smartSearch.StartIndexationPerformanceLog();
            // Progress restarts over the whole queue; for 120 queued keys it counts up from 0 of
            // 120.
            _newImagesCount = ImagesCount;
            OnNewImageAdded();
        }
    }

    public bool CheckSmartSearchDBExists()
    {
        return _smartSearch.CheckSmartSearchDBExists();
    }

    public void ResetIndexedImages(IEnumerable<IDAMImageModel> images)
    {
        if (images != null && images.Any())
        {
            PauseIndexation();
            try
            {
                // Version 0 marks the images as unindexed before the wrapper resets them.
                SetIndexedImagesAttributes(images, 0);
                _smartSearch.ResetIndexedImages(images);
            }
            finally
            {
                ContinueIndexation();
            }
        }
    }

    private void RemoveIndexedImage(IDAMImageModel image)
    {
        _smartSearch.RemoveImage(image);
    }

    public void RemoveImage(IDAMImageModel image)
    {
        // Removal and save run on the thread pool and are not awaited, so this returns before
        // either happens.
        Task.Run(() =>
        {
            RemoveIndexedImage(image);
            _smartSearch.Save();
        });  
    }

    public void RemoveImages(IEnumerable<IDAMImageModel> images)
    {
        Task.Run(() =>
        {            
            // The pause is taken inside the background task, so it applies only if indexing is
            // still running when the task starts.
            PauseIndexation();
            try
            {
                images.ForEachNullSafe(RemoveIndexedImage);
                _smartSearch.Save();
            }
            finally
            {
                ContinueIndexation();
            }
        });        
    }

    public List<MiplSearchableImage> Search(string prompt)
    {
        return _smartSearch.Search(prompt);
    }

    private void OnNewImageAdded()
    {
        // Workers are started when none are running or when this call clears a finish that they
        // already raised; otherwise live workers pick up the new keys from the shared queue.
        if (!IsAlive || Interlocked.CompareExchange(ref _indexationFinishedFlag, 0, 1) == 1)
        {
            StartWorkerTasks();
        }
       
        // The flag is cleared in every case, so the next completion can raise the finish again.
        ResetIndexationFinishFlag();
        RaiseIndexationStart();
    }

    private void StartWorkerTasks()
    {
        // Earlier workers see the cancelled token at their next check; their task array is then
        // replaced.
        _cts?.Cancel();
        _cts?.Dispose();
        _cts = new CancellationTokenSource();

        _workers = Enumerable.Range(0, TaskCount).Select(_ => Task.Run(() => RunIndexWorkerAsync(_cts.Token))).ToArray();
    }

    private async Task RunIndexWorkerAsync(CancellationToken token)
    {
        while (!token.IsCancellationRequested)
        {
            // Returns immediately unless a pause is active.
            await _pauseGate.WaitAsync(token).ConfigureAwait(false);
            if (token.IsCancellationRequested) break;

            // Before the models load, workers only wait, but they can still finish when nothing is
            // queued.
            if (!IsInit)
            {
                await Task.Delay(_idleNotInitTimeout, token).ConfigureAwait(false);
                if (IsIndexationComplete())
                {
                    TryRaiseIndexationFinishOnce();
                    if (ShouldExitAfterFinish()) return;
                }
                continue;
            }

            if (!TryTakeNext(out var first))
            {
                if (IsIndexationComplete())
                {
                    TryRaiseIndexationFinishOnce();
                    if (ShouldExitAfterFinish()) return;
                }

                await Task.Delay(_idleNotInitTimeout, token).ConfigureAwait(false);
                continue;
            }

            // Marks this worker busy so that another worker finding an empty queue does not raise
            // the finish while these images are still being indexed.
            Interlocked.Increment(ref _activeProcessors);
            try
            {
                var batch = new List<IDAMImageModel>(BatchSize);

                IDAMImageModel? next = first;
                do
                {
                    // Images that IndexImage rejects are not written to the database.
                    if (next != null && IndexImage(next))
                    {
                        batch.Add(next);
                        // For 120 images this writes 50, then 50, and the last 20 after the loop.
                        if (batch.Count >= BatchSize)
                        {
                            await ProcessIndexedImagesBatchAsync(batch, token);
                            batch.Clear();
                        }
                    }
                }
                while (!token.IsCancellationRequested && TryTakeNext(out next));

                // A leftover batch is dropped on cancellation.
                if (batch.Any() && !token.IsCancellationRequested)
                {
                    await ProcessIndexedImagesBatchAsync(batch, token);
                }
            }
            finally
            {
                DecrementActiveProcessorsIfNeeded();
            }

            if (IsIndexationComplete())
            {
                TryRaiseIndexationFinishOnce();
                if (ShouldExitAfterFinish()) return;
            }
        }

        // Reached only through cancellation; the decrement guard keeps the counter from dropping
        // below zero.
        DecrementActiveProcessorsIfNeeded();
        if (IsIndexationComplete())
        {
            TryRaiseIndexationFinishOnce();
        }
    }

    private void DecrementActiveProcessorsIfNeeded()
    {
        if (Volatile.Read(ref _activeProcessors) > 0)
        {
            Interlocked.Decrement(ref _activeProcessors);
        }
    }

    private bool ShouldExitAfterFinish()
    {
        // A key queued after the finish flag was set is handled by whoever clears the flag first:
        // this worker, or OnNewImageAdded by starting new workers.
        return _indexationKeys.IsEmpty ||
               Interlocked.CompareExchange(ref _indexationFinishedFlag, 0, 1) != 1;
    }

    private bool IsIndexationComplete()
    {
        // The map is checked too, because a key can already be dequeued while its image is still
        // in the map.
        return _indexationKeys.IsEmpty &&
               _indexationMap.IsEmpty &&
               Volatile.Read(ref _activeProcessors) == 0;
    }

    private async Task ProcessIndexedImagesBatchAsync(List<IDAMImageModel> batch, CancellationToken token)
    {
        // A pause also holds back database writes for images already indexed.
        await _pauseGate.WaitAsync(token).ConfigureAwait(false);
        if (!token.IsCancellationRequested)
        {
            // Stores the wrapper's current version, which ResetIndexedImages overwrites with 0.
            SetIndexedImagesAttributes(batch, SmartSearchVersion);
        }
    }

    private bool IndexImage(IDAMImageModel image)
    {
        var isIndexed = _smartSearch.IndexImage(image);
        // Progress is reported after every attempt, whether or not the image was indexed.
        RaiseIndexationProgress(GetProgress());
        return isIndexed;
    }

    private void StopAndTerminate()
    {
        // The gate is released first, so workers parked on it can observe the cancellation.
        _pauseGate.ForceResume();

        // Exchanging with null means each source is cancelled and disposed by one caller only,
        // even if Dispose and an option change overlap.
        var cts = Interlocked.Exchange(ref _cts, null);
        var workers = Interlocked.Exchange(ref _workers, null);

        if (cts != null)
        {
            try 
            { 
                cts.Cancel(); 
            }
            catch 
            { 
            }
        }

        if (workers != null)
        {
            try 
            { 
                // Waits at most five seconds; exceptions from cancelled workers are swallowed.
                Task.WaitAll(workers, TimeSpan.FromSeconds(5)); 
            }
            catch 
            { 
            }
        }

        cts?.Dispose();

        // Workers cancelled while waiting on the delay or the pause gate end without raising the
        // finish, so it is raised here once they are stopped.
        if (IsIndexing)
        {
            TryRaiseIndexationFinishOnce();
        }
    }

    private void SetIndexedImagesAttributes(IEnumerable<IDAMImageModel> images, int indexed)
    {
        SmartSearchIndexedAttributeValue smartSearchIndexedAttributeValue = new(indexed);
        // Images without database user attributes are skipped.
        var img = images.Where(i => i?.DBImage?.UserAttributes != null).Select(i => i.DBImage.UserAttributes).ToList();
        _dBManager.SetLowPriorityImagesAttributes(img, smartSearchIndexedAttributeValue);
    }

    private bool TryTakeNext(out IDAMImageModel? image)
    {
        image = null;
        // Both steps must succeed; a false result ends the caller's take loop.
        return _indexationKeys.TryDequeue(out var key) &&
            _indexationMap.TryRemove(key, out image);
    }

    private void RaiseIndexationStart()
    {
        IsIndexing = true;
        IndexationStart?.Invoke();
    }

    private double GetProgress()
    {
        // With 100 keys added and 25 still queued: (100 − 25) / 100 × 100 = 75. A zero count
        // reports 100.
        return _newImagesCount is not 0 ? ((double)(_newImagesCount - ImagesCount) / _newImagesCount) * 100 : 100d;
    }

    private void RaiseIndexationProgress(double progress)
    {
        IndexationProgress?.Invoke(progress);
    }

    private void TryRaiseIndexationFinishOnce()
    {
        // Only the caller that flips 0 to 1 resets the counter, clears IsIndexing, raises the
        // event and ends the performance log.
        if (Interlocked.CompareExchange(ref _indexationFinishedFlag, 1, 0) == 0)
        {
            _newImagesCount = 0;
            IsIndexing = false;
            IndexationFinish?.Invoke();         
            _smartSearch.EndIndexationPerformanceLog();
        }
    }

    private void ResetIndexationFinishFlag()
    {
        Interlocked.Exchange(ref _indexationFinishedFlag, 0);
    }

    private void RaiseModelsInitialized()
    {
        ModelsInitialized?.Invoke();
    }

    public void Dispose()
    {
        // A repeat call returns without stopping anything again.
        if (_disposed) return;
        _disposed = true;

        StopAndTerminate();
    }
}
