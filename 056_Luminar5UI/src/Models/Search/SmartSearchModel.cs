/*
 * Keeps a queue of images waiting for smart search indexing and indexes them on one low-priority
 * background thread. AddImage and AddImages record each image by guid in a map and a FIFO queue,
 * start the thread if it is not running, and signal a ManualResetEventSlim. The thread waits while
 * paused or before the wrapper is initialized, then drains the queue, indexes each image, and
 * writes the indexed version attribute to the database in batches. Pause and start calls are
 * counted through a waiter queue, so every pause must be matched before indexing resumes. Option
 * changes, catalogue changes and disposal start, reset or cancel this flow.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Events;
using Common.Infrastructure.Extensions;
using Common.Web.Interfaces;
using DBCoreWinWrapper;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Search;
using Luminar.DAM.Core.Settings;
using MiplWrapper;
using Prism.Events;

namespace Luminar5.UI.Models.Search
{
    /// <summary>
    /// Queues images for smart search indexing on a background thread.
    /// </summary>
    public class SmartSearchModel : ISmartSearchModel, IDisposable
    {
        #region Indexation

        /// <summary>
        /// Polling interval in milliseconds used by WaitSmartSerachIndexationAsync.
        /// </summary>
        private const int WaitDelay = 200;
        /// <summary>
        /// Pending images by guid; a guid reaches _indexationKeys only when TryAdd succeeds here,
        /// so duplicates are dropped. Both collections are replaced, not cleared, when the option
        /// is disabled or the catalogue changes.
        /// </summary>
        private ConcurrentDictionary<string, IDAMImageModel> _indexationMap = new();
        private ConcurrentQueue<string> _indexationKeys = new();
        /// <summary>
        /// Holds one token per active pause; the pause flag clears only when this queue is empty
        /// again.
        /// </summary>
        private ConcurrentQueue<object> _waiterList = new();
        private TimeSpan _idleSpinTimeout = TimeSpan.FromMilliseconds(500);
        private TimeSpan _idleNotInitTimeout = TimeSpan.FromMilliseconds(1000);
        /// <summary>
        /// Starts paused, so the loop sleeps until ApplicationStartedEvent or StartIndexation
        /// clears the flag.
        /// </summary>
        private volatile bool _pauseIndexation = true;
        private object _lockObject = new();

        public ThreadPriority ThreadPriority { get; private set; } = ThreadPriority.Lowest;

        /// <summary>
        /// A null or finished thread counts as not alive, which makes OnNewImageAdded create a new
        /// one.
        /// </summary>
        public bool IsAlive => _thread is { IsAlive: true };

        public bool IsInit => _smartSearch.IsInit;

        public bool IsIndexing { get; private set; } = false;

        /// <summary>
        /// Guids still queued, not the total added; GetProgress compares it with _newImagesCount.
        /// </summary>
        public int ImagesCount => _indexationKeys.Count;

        public int SmartSearchVersion => _smartSearch.SmartSearchVersion;

        public event Action? ModelsInitialized;

        public event Action? ImageIndexed;

        public event Action? IndexationStart;

        public event Action<double>? IndexationProgress;

        public event Action? IndexationFinish;

        private readonly ManualResetEventSlim _isWorkAvailable;

        private readonly IDAMSettings _settings;
        private readonly IExtensionsManager _extensionsManager;
        private readonly MainContainer _mainContainer;
        /// <summary>
        /// Published by the running loop; cancelling it ends only the loop that created it.
        /// </summary>
        private CancellationTokenSource? _stopThreadTokenSource;
        private Thread? _thread;
        private SmartSearchWrapper _smartSearch;
        private volatile bool _disposed = false;

        /// <summary>
        /// Static, so thread names stay distinct across restarts and instances.
        /// </summary>
        private static int _threadNumber = 1;

        /// <summary>
        /// With the post-increment test the first four timeouts continue; the fifth, after about
        /// 2.5 seconds without a signal, drains the queue anyway.
        /// </summary>
        private const int ColdIdleSpins = 3;

        /// <summary>
        /// Number of successfully indexed images written to the database in one call.
        /// </summary>
        private const int BatchSize = 10;

        /// <summary>
        /// Baseline for progress; set back to 0 when the queue empties or indexing is stopped.
        /// </summary>
        private int _newImagesCount = 0;
        /// <summary>
        /// Read and written under _lockObject, so concurrent InitModels calls start initialization
        /// only once per container.
        /// </summary>
        private LuminarContainer? _currentContainer;
        #endregion

        public SmartSearchModel(IDAMSettings settings, IEventAggregator eventAggregator, IExtensionsManager extensionsManager, MainContainer mainContainer)
        {
            _settings = settings;
            _mainContainer = mainContainer;
            _extensionsManager = extensionsManager;
            _smartSearch = new SmartSearchWrapper(settings);

            _isWorkAvailable = new ManualResetEventSlim();

            // Application start only clears the pause flag; the thread starts when images are
            // added.
            eventAggregator.GetEvent<ApplicationStartedEvent>().Subscribe(OnIndexationStart);
            eventAggregator.GetEvent<SmartSearchOptionChangedEvent>().Subscribe(OnSmartSearcEnabledChanged);
            _mainContainer.CatalogChangingStarted += OnCatalogChangingStarted;
        }

        public void PauseIndexation()
        {
            // Pause is ignored while no indexing run is active, which keeps the waiter
            // count from building up between runs.
            if (IsIndexing)
            {
                _waiterList.Enqueue(new object());

                _pauseIndexation = true;
            }
        }

        public void StartIndexation()
        {
            if (IsIndexing || !_waiterList.IsEmpty)
            {
                _waiterList.TryDequeue(out var result);

                if (_waiterList.Count == 0)
                {
                    _pauseIndexation = false;
                }
            }
        }

        private void OnIndexationStart()
        {
            _pauseIndexation = false;
        }

        /// <summary>
        /// Disabling cancels the loop and drops all pending images by swapping in empty
        /// collections.
        /// </summary>
        private void OnSmartSearcEnabledChanged(bool isEnable)
        {
            if (isEnable)
            {
                StartSmartSearchInit();
            }
            else
            {
                StopAndTerminate();
                _indexationKeys = new ConcurrentQueue<string>();
                _indexationMap = new ConcurrentDictionary<string, IDAMImageModel>();
            }
        }

        private void OnCatalogChangingStarted()
        {
            // Initialization is reset first so IsInit reports false for the new catalogue until
            // models are loaded again.
            _smartSearch.ResetInitialization();

            StopAndTerminate();

            _indexationKeys = new ConcurrentQueue<string>();
            _indexationMap = new ConcurrentDictionary<string, IDAMImageModel>();
        }

        public void StartSmartSearchInit()
        {
            InitModels();
        }

        private void InitModels()
        {
            // The container comparison happens under the lock, but the initialization runs on the
            // thread pool; its errors are logged, not awaited.
            var isNewContainer = false;
            var container = _mainContainer.Current;
            lock (_lockObject)
            {
                if (container != null && _currentContainer != container)
                {
                    _currentContainer = container;
                    isNewContainer = true;
                }
            }
            if (isNewContainer && _extensionsManager.IsSmartSearchAvailable && _settings.SmartSearchEnabled)
            {
                Task.Run(() =>
                {
                    InitializeSmartSearch(container);
                })
                .DontAwaitLogError();
            }
        }

        private void InitializeSmartSearch(Luminar.DAM.Core.Containers.LuminarContainer container)
        {
            if (container != null)
            {
                _smartSearch.InitModels(container.CatalogPathsProvider);
                RaiseModelsInitialized();
                // Images queued before initialization finished are handed to the thread here.
                AddIndexedImages();
            }
        }

        public void AddImage(IDAMImageModel image)
        {
            if (image == null)
                return;

            // TryAdd rejects a guid that is already pending, so the same image is not queued
            // twice.
            if (_indexationMap.TryAdd(image.Guid, image))
            {
                _indexationKeys.Enqueue(image.Guid);

                if (_extensionsManager.IsSmartSearchAvailable && _settings.SmartSearchEnabled)
                {
                    _smartSearch.StartIndexationPerformanceLog();

                    // Counted only while the feature is on; the thread is not woken otherwise.
                    _newImagesCount++;

                    OnNewImageAdded();
                }
            }
        }

        public void AddImages(IEnumerable<IDAMImageModel> images)
        {
            // Null or empty input returns before the performance log is started.
            if (images == null || !images.Any())
                return;

            // AddImageToIndex counts every new image, even while the feature is off; the thread is
            // only woken below when it is on.
            images.ForEachNullSafe(AddImageToIndex);

            if (_extensionsManager.IsSmartSearchAvailable && _settings.SmartSearchEnabled)
            {
                _smartSearch.StartIndexationPerformanceLog();

                OnNewImageAdded();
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
            if (_smartSearch.IsInit && _extensionsManager.IsSmartSearchAvailable && _settings.SmartSearchEnabled && _indexationKeys.Any())
            {
                _smartSearch.StartIndexationPerformanceLog();

                // The progress baseline becomes everything already queued, since those images
                // waited for initialization.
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
            if (images is { } && images.Any())
            {
                // The attribute is set to 0 while paused; the pause takes effect only if a run is
                // active.
                PauseIndexation();
                SetIndexedImagesAttributes(images, 0, CancellationToken.None);
                _smartSearch.ResetIndexedImages(images);
                StartIndexation();
            }
        }

        private void RemoveIndexedImage(IDAMImageModel image)
        {
            _smartSearch.RemoveImage(image);
        }

        public void RemoveImage(IDAMImageModel image)
        {
            // Runs on the thread pool and is not awaited, so failures are not reported to the
            // caller.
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
                // Pause and resume are paired on the background task around the removals and the
                // save.
                PauseIndexation();
                images.ForEachNullSafe(RemoveIndexedImage);
                _smartSearch.Save();
                StartIndexation();
            });
        }

        /// <summary>
        /// Searches the index that the current catalogue builds (its smart search manager).
        /// </summary>
        public List<MiplSearchableImage> Search(string prompt)
        {
            // Returns an empty list when there is no current catalogue or smart search manager.
            return _mainContainer.Current?.SmartSearchManager?.Search(prompt) ?? new List<MiplSearchableImage>();
        }

        private void OnNewImageAdded()
        {
            if (!IsAlive)
            {
                StartThread();
            }
            // The signal is sent even when the thread was just created, so its first wait returns
            // at once.
            WakeUpQueueRunner();
            RaiseIndexationStart();
        }

        private void StartThread()
        {
            CreateThread();
        }

        private void WakeUpQueueRunner()
        {
            // Signal any waiting thread to wake-up and check for queued requests.
            _isWorkAvailable?.Set();
        }

        private void CreateThread()
        {
            // Each call starts a new thread at the current ThreadPriority, which is Lowest unless
            // changed.
            _thread = null;
            var thrd = new Thread(RunQueue);
            thrd.Name = $"SmartSearchThread #{_threadNumber++}";
            thrd.IsBackground = true;
            thrd.Priority = ThreadPriority;
            thrd.Start();
            _thread = thrd;
        }

        /// <summary>
        /// Each thread creates its own token source and publishes it, so StopAndTerminate cancels
        /// whichever loop published last.
        /// </summary>
        private void RunQueue()
        {
            if (_disposed)
            {
                return;
            }
            var idleSpins = 0;
            var stopThreadTokenSource = new CancellationTokenSource();
            var cancellationToken = stopThreadTokenSource.Token;
            _stopThreadTokenSource = stopThreadTokenSource;
            while (!cancellationToken.IsCancellationRequested )
            {
                if (_pauseIndexation)
                {
                    // Paused: sleep one second and recheck rather than block on the event.
                    Task.Delay(_idleNotInitTimeout).Wait();

                    continue;
                }

                if (!IsInit)
                {
                    Task.Delay(_idleNotInitTimeout).Wait();

                    continue;
                }

                // Waits up to 500 ms for a signal from OnNewImageAdded or Dispose.
                var gotAWakeUp = _isWorkAvailable.Wait(_idleSpinTimeout);

                if (!gotAWakeUp)
                {
                    if (idleSpins++ <= ColdIdleSpins)
                    {
                        continue;
                    }
                }

                idleSpins = 0;

                // Reset before draining, so a Set during the drain leaves the event signalled and
                // forces another pass.
                _isWorkAvailable.Reset();

                var activeBatch = new List<IDAMImageModel>();

                // The drain stops on pause, an empty queue or cancellation; untaken images stay
                // queued for the next pass.
                while (!_pauseIndexation && TryTakeNext(out var image) && !cancellationToken.IsCancellationRequested)
                {
                    if (image == null)
                        continue;
                    // Only images the wrapper reports as indexed are written to the database.
                    if (IndexImage(image))
                    {
                        activeBatch.Add(image);
                        if (activeBatch.Count >= BatchSize)
                        {
                            ProcessIndexedImagesBatch(activeBatch, cancellationToken);
                            activeBatch.Clear();
                        }
                    }
                }

                // Flushes the remainder, for example 3 images left after two full batches of 10.
                if (activeBatch.Any() && !cancellationToken.IsCancellationRequested)
                {
                    ProcessIndexedImagesBatch(activeBatch, cancellationToken);
                }
            }
        }

        private void ProcessIndexedImagesBatch(List<IDAMImageModel> batch, CancellationToken token)
        { 
            // Stamps the wrapper's current SmartSearchVersion as the indexed attribute value.
            SetIndexedImagesAttributes(batch, SmartSearchVersion, token);
        }

        private bool IndexImage(IDAMImageModel image)
        {
            var isIndexed = _smartSearch.IndexImage(image);

            // Progress is raised after every image, whether indexing succeeded or not.
            RaiseIndexationProgress(GetProgress());

            // Finish is raised as soon as the queue is empty, which also clears IsIndexing.
            if(!_indexationKeys.Any())
            {
                _newImagesCount = 0;
                RaiseIndexationFinish();
            }

            return isIndexed;
        }

        public async Task WaitSmartSerachIndexationAsync()
        {
            await Task.Run(() =>
            {
                // Polls IsIndexing every 200 ms on a pool thread until a finish clears it.
                while (IsIndexing == true)
                {
                    Task.Delay(WaitDelay).Wait();
                }
            });
        }

        public virtual void StopAndTerminate()
        {
            // Cancellation is seen by the loop only at its next token check, so the current image
            // finishes first.
            _stopThreadTokenSource?.Cancel();

            if (IsIndexing)
            {
                // Finish is raised here because the loop will not reach its own empty-queue check.
                _newImagesCount = 0;
                RaiseIndexationFinish();
            }
        }

        private void SetIndexedImagesAttributes(IEnumerable<IDAMImageModel> images, int indexed, CancellationToken token)
        {
            IAttributeValue<int> value = new SmartSearchIndexedAttributeValue(indexed);
            var dbManager = _mainContainer.Current?.DBManager;
            if (dbManager != null)
            {
                // Images without a database image or user attributes are skipped.
                var imgAttributes = images.Where(image => { return image?.DBImage?.UserAttributes != null; })
                    .Select(image =>
                    {
                        return image.DBImage.UserAttributes;
                    })
                    .ToList();

                // Nothing is written when the token is already cancelled or there is no current
                // database manager.
                if (!token.IsCancellationRequested)
                {
                    dbManager.SetLowPriorityImagesAttributes(imgAttributes, value);
                }
            }
        }

        private bool TryTakeNext(out IDAMImageModel? image)
        {
            image = null;
            if (_indexationKeys.TryDequeue(out var guid))
            {
                // If the map no longer holds the guid this returns false, which ends the current
                // drain.
                return _indexationMap.TryRemove(guid, out image);
            }
            return false;
        }

        private void RaiseIndexationStart()
        {
            IsIndexing = true;
            IndexationStart?.Invoke();
        }

        private double GetProgress()
        {
            // Example: 10 added and 4 still queued gives (10 - 4) / 10 * 100 = 60.
            return ((_newImagesCount - ImagesCount) / (double)_newImagesCount) * 100;
        }

        private void RaiseIndexationProgress(double progress)
        {
            IndexationProgress?.Invoke(progress);
        }

        private void RaiseIndexationFinish()
        {
            IndexationFinish?.Invoke();
            // IsIndexing is cleared after the handlers run, so handlers still see it as true.
            IsIndexing = false;

            _smartSearch.EndIndexationPerformanceLog();
        }

        private void RaiseModelsInitialized()
        {
            ModelsInitialized?.Invoke();
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            // Set first, so repeated calls return and a thread started later exits at once.
            _disposed = true;

            StopAndTerminate();

            // Unblock the loop so it sees cancelled CTS
            WakeUpQueueRunner();
        }
    }
}
