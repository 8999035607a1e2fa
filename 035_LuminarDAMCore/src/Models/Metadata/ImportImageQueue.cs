/*
 * Batches queued image-import requests on a background worker and hands each batch to the import
 * callback, together with a snapshot of the folders taken when StartImport runs. StartImport swaps
 * in the new callbacks and launches the worker. The worker waits on the reset event and flushes
 * batches of growing size: 10, then 250, then 500 images. It keeps looping while folders remain
 * registered or images are queued. When the loop ends, the rest of the queue is flushed in one
 * batch and the finish callback receives the folder snapshot.
 */
using Common.Core.Interfaces;
using Common.Infrastructure.Enums;
using DBCoreWinWrapper;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models.Nodes;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Luminar.DAM.Core.Models.Metadata
{
  /// <summary>
  /// Queue to import images.
  /// </summary>
  public class ImportImageQueue : IImportImageQueue
  {
    /// <summary>
    /// Batch limits: ExecuteOperations takes items only while count+1 is below the limit, so a
    /// batch holds one fewer than the constant. For example, 11 gives a batch of 10.
    /// </summary>
    private const int FirstIterCountImages = 11;
    private const int SecondIterCountImages = 251;
    private const int MaxCountImages = 501;
    private readonly ManualResetEventSlim _resetEvent;
    private readonly TimeSpan _idleSpinTimeout = TimeSpan.FromMilliseconds(50);
    private readonly ITaskManager _taskManager;
    private readonly ConcurrentQueue<AddNewImageArgs> _queueImages;
    private readonly List<FolderNodeModel> _folders;
    private List<FolderNodeModel> _allFolders;
    /// <summary>
    /// Current batch limit. It is reset to the first step on every StartImport and moved to the
    /// next step after each batch by ChangeCountImages.
    /// </summary>
    private int countAddImages = FirstIterCountImages;
    private object _lockList = new object();
    /// <summary>
    /// Remembered so the next StartImport can unsubscribe them before subscribing the new pair,
    /// which keeps one pair of handlers attached.
    /// </summary>
    private Action<IEnumerable<AddNewImageArgs>, IEnumerable<FolderNodeModel>> _startedImportAction;
    private Action<IEnumerable<FolderNodeModel>> _startedImportFinished;

    /// <summary>
    /// Occurs on after import.
    /// </summary>
    public event Action<IEnumerable<AddNewImageArgs>, IEnumerable<FolderNodeModel>> ImportAcion;

    /// <summary>
    /// Occurs when import finished.
    /// </summary>
    public event Action<IEnumerable<FolderNodeModel>> ImportFinished;

    /// <summary>
    /// Gets a value indicating whether [is running].
    /// </summary>
    /// <value>
    /// <c>true</c> if [is running]; otherwise, <c>false</c>.
    /// </value>
    public bool IsRunning { get; private set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="ImportImageQueue"/> class.
    /// </summary>
    /// <param name="taskManager">The task manager instacne.</param>
    public ImportImageQueue(ITaskManager taskManager)
    {
      _folders = new();
      _queueImages = new ConcurrentQueue<AddNewImageArgs>();
      _resetEvent = new ManualResetEventSlim();
      _taskManager = taskManager;
    }

    /// <summary>
    /// Enqueue an image to add into list.
    /// </summary>
    /// <param name="image">The image to add.</param>
    public void EnqueueImage(AddNewImageArgs image)
    {
      _queueImages.Enqueue(image);
      _resetEvent.Set();
    }

    /// <summary>
    /// Add a folder.
    /// </summary>
    /// <param name="folder">The folder model.</param>
    public void AddFolder(FolderNodeModel folder)
    {
      _folders.Add(folder);
    }

    /// <summary>
    /// Remove a folder.
    /// </summary>
    /// <param name="folder">The folder model.</param>
    public void RemoveFolder(FolderNodeModel folder)
    {
      lock (_lockList)
      {
        _ = _folders.Remove(folder);
      }
    }

    /// <summary>
    /// Stops importing.
    /// </summary>
    public void Stop()
    {
      // Clearing IsRunning and setting the event lets the worker leave its wait and its loop.
      // Queued images are dropped before they reach a batch, and the event is rearmed afterwards.
      IsRunning = false;
      _resetEvent.Set();
      while (_queueImages.TryDequeue(out _)) ;
      _resetEvent.Reset();
    }

    /// <summary>
    /// Start the import.
    /// </summary>
    /// <param name="importAction">The action to import.</param>
    /// <param name="importFinished">The action to call after the import finish.</param>
    public void StartImport(Action<IEnumerable<AddNewImageArgs>, IEnumerable<FolderNodeModel>> importAction, Action<IEnumerable<FolderNodeModel>> importFinished)
    {
      ImportAcion -= _startedImportAction;
      ImportFinished -= _startedImportFinished;
      _startedImportAction = importAction;
      _startedImportFinished = importFinished;
      ImportAcion += importAction;
      ImportFinished += importFinished;
      countAddImages = FirstIterCountImages;
      IsRunning = true;
      // Copied so the folders passed to the callbacks stay fixed while RemoveFolder shrinks
      // _folders, which only decides when the loop ends.
      _allFolders = new List<FolderNodeModel>(_folders);
      _ = Task.Factory.StartNew(UpdateImagesEvents,
        CancellationToken.None,
        TaskCreationOptions.LongRunning,
        TaskScheduler.Default);
    }

    private void UpdateImagesEvents()
    {
      // An empty queue alone does not end the import while any folder is still registered.
      while (IsRunning && (_folders.Count != 0 || !_queueImages.IsEmpty))
      {
        // Waits up to 50 ms or until EnqueueImage signals. The Reset rearms the event so the next
        // wait blocks again.
        _ = _resetEvent.Wait(_idleSpinTimeout);
        _resetEvent.Reset();

        // With no folders left and no batch larger than the limit pending, the loop ends so the
        // final flush below takes whatever remains.
        if (_folders.Count == 0 && _queueImages.Count <= countAddImages)
        {
          break;
        }

        if (_queueImages.Count >= countAddImages)
        {
          ExecuteOperations();
        }
      }

      // Raising the limit to count+1 lets one batch take every queued item. For example, 37 queued
      // gives a limit of 38 and a batch of 37, while an empty queue gives a limit of 1 and no
      // callback.
      countAddImages = _queueImages.Count + 1;
      ExecuteOperations();

      ImportFinished?.Invoke(_allFolders);
    }

    /// <summary>
    /// Dequeues up to limit-1 images into a new list, imports them, then moves the limit to its
    /// next step.
    /// </summary>
    private void ExecuteOperations()
    {
      List<AddNewImageArgs> addNewImage = new();

      while (true)
      {
        if (addNewImage.Count + 1 >= countAddImages ||
            !_queueImages.TryDequeue(out AddNewImageArgs imageModel))
        {
          break;
        }

        addNewImage.Add(imageModel);
      }

      Import(addNewImage);
      ChangeCountImages();
    }

    /// <summary>
    /// Steps 11 to 251 and 251 to 501. Any other value, including 501 or a count+1 set by the final
    /// flush, is left as it is.
    /// </summary>
    private void ChangeCountImages()
    {
      switch (countAddImages)
      {
        case FirstIterCountImages:
          countAddImages = SecondIterCountImages;
          break;
        case SecondIterCountImages:
          countAddImages = MaxCountImages;
          break;
      }
    }

    private void Import(List<AddNewImageArgs> addNewImage)
    {
      if (addNewImage.Count > 0)
      {
        // The limit is advanced only after Import, so it still equals the first step for the first
        // batch, or for a final flush of exactly 10. Those batches run the callback synchronously
        // on the worker; every other batch is scheduled through the task manager at high priority.
        if (countAddImages == FirstIterCountImages)
        {
          ImportAcion?.Invoke(addNewImage, _allFolders);
        }
        else
        {
          _taskManager.Schedule(() => ImportAcion?.Invoke(addNewImage, _allFolders), PriorityEnum.High, SubPriorityEnum.Medium);
        }
      }
    }
  }
}
